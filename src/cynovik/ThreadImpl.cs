/*
 * Thread entry point: sets a fixed name through IThread.SetName, then casts the argument to
 * IThread and calls its Run.
 */
namespace cynovik
{
    public class ThreadImpl
    {
        public static void Start(object o)
        {
            IThread.SetName("cynovik::IThread");
            (o as IThread).Run();
        }
    }
}
