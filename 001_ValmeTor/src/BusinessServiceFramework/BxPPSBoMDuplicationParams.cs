/*
 * Carries a destination product, a source product and an optional operation as public fields; the
 * two-argument constructor chains to the three-argument one with a null operation.
 */
namespace ValmeTor.BusinessServiceFramework
{
    public class BxPPSBoMDuplicationParams
    {
        public string DestinationProduct;
        public string SourceProduct;
        public string Operation;

        public BxPPSBoMDuplicationParams(string destinationProduct, string sourceProduct) : this(destinationProduct, sourceProduct, null)
        {
        }

        public BxPPSBoMDuplicationParams(string destinationProduct, string sourceProduct, string operation)
        {
            this.DestinationProduct = destinationProduct;
            this.SourceProduct = sourceProduct;
            this.Operation = operation;
        }
    }
}
