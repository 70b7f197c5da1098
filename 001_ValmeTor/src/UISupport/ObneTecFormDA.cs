using BxLib;

namespace ValmeTor.UISupport
{
    /// <summary>
    /// Base of the ObneTec forms: an add-on form whose item fields are ObneTec item field sets.
    /// </summary>
    public class ObneTecFormDA : BxPPSFormDA
    {
        public ObneTecFormDA(BxApplication app, BxFormBorderStyle formStyle, string typeID, string caption, int width, int height, int boxStacks)
            : base(app, formStyle, typeID, caption, width, height, boxStacks, null, null)
        {
        }

        /// <summary>An item code field (with its name and choose-from-list button) in the box.</summary>
        public new ObneTecItemFKFieldSet AddItemFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool isOperation)
        {
            return new ObneTecItemFKFieldSet((ValmeTor)App, myBxPPSFormCommon, box, uid, caption, bindToUDS, isMandatory, true, isOperation);
        }
    }

    /// <summary>The item field set of the ObneTec forms.</summary>
    public class ObneTecItemFKFieldSet : BxPPSItemFKFieldSet
    {
        public ObneTecItemFKFieldSet(ValmeTor app, BxPPSItemFKFieldSetContainer containerForm, BxItemBox box, string uid, string caption,
            bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOperation)
            : base(app, containerForm, box, uid, caption, bindToUDS, isMandatory, withCFLButton, isOperation)
        {
        }
    }
}
