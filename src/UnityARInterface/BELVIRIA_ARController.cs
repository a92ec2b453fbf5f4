/*
 * Derives from ARController without adding or overriding any member, so it behaves exactly as its
 * base.
 */
namespace UnityARInterface
{
    public class BELVIRIA_ARController : ARController
    {
    }
}
