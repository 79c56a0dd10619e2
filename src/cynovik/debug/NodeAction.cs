/*
 * Placeholder action that ActionList inserts for branch paths: shows "...", does nothing, reports
 * not actionable.
 */
namespace cynovik.debug
{
    public class NodeAction : IAction
    {
        public override string GetAnnotation()
        {
            return "...";
        }

        public override void OnAction()
        {
        }

        public override bool Actionable()
        {
            return false;
        }
    }
}
