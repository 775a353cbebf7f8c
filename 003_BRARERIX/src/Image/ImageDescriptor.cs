namespace BRARERIX.Image
{
    /// <summary>
    /// An image handed out by the host.
    /// </summary>
    public class ImageDescriptor
    {
    }
}
