using TxBOImplementations;

namespace BxPPSBOImplementations
{
    /// <summary>
    /// The production add-on's business-object factory: one per process (Me), holding the
    /// configuration its business objects work with.
    /// </summary>
    public class BxPPSBOFactoryImpl
    {
        private static readonly BxPPSBOFactoryImpl ourMe = new BxPPSBOFactoryImpl();
        private readonly BoConfiguration myBoConfiguration = new BoConfiguration();

        protected BxPPSBOFactoryImpl()
        {
        }

        public static BxPPSBOFactoryImpl Me { get { return ourMe; } }

        public BoConfiguration BoConfiguration { get { return myBoConfiguration; } }
    }
}
