/*
 * Implements IAction with no behaviour: GetAnnotation returns an empty string, and OnAction,
 * Serialize and Deserialize do nothing.
 */
namespace cynovik.debug {
  public class BooleanValueAction : IAction {
    private const string trueAnnotation = "✔";
    private const string falseAnnotation = "✘";

    public override string GetAnnotation() {
      return "";
    }

    public override void OnAction() {
    }

    public void Deserialize(cynovik.serialization.Object object_, string name)
    {
    }

    public void Serialize(cynovik.serialization.Object object_, string name)
    {
    }
  }
}
