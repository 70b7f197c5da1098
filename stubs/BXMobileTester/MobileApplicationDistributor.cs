// Stand-in for the mobile-device test library's MobileApplicationDistributor, which hands mobile
// applications out to connected devices. No devices exist here: the stand-in holds no device
// connection, so creating and disposing it are all that the suite runner and the executor need.
using System;

namespace BXMobileTester
{
    public class MobileApplicationDistributor : IDisposable
    {
        public MobileApplicationDistributor()
        {
        }

        public void Dispose()
        {
        }
    }
}
