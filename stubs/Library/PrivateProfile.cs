// Stand-in for the host's Library.PrivateProfile: the profile kind of a module kept for one user.
namespace Agilent.B1500.Library
{
    public class PrivateProfile
    {
    }
}
