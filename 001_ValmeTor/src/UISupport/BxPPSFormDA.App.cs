namespace ValmeTor.UISupport
{
    public partial class BxPPSFormDA
    {
        /// <summary>The add-on application the form was made for (its modules and database connection).</summary>
        protected ValmeTor ConstBxApplication { get { return App; } }
    }
}
