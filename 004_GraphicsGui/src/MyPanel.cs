/*
 * An empty gadget that queues itself as a top-level gadget when constructed.
 */
namespace GraphicsGui
{
    public class MyPanel : MyGadget
    {
        public MyPanel() : base(string.Empty)
        {
            MyGui.AddGadget(this);
        }
    }
}
