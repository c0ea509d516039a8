// Stand-in for GalaSoft.MvvmLight.Messaging (messenger): the app imports the namespace but
// sends no messages, so the namespace only needs to exist.
namespace GalaSoft.MvvmLight.Messaging
{
    internal static class NamespaceMarker
    {
    }
}
