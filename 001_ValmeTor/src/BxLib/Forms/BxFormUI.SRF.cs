using System.IO;

namespace BxLib
{
    /// <summary>
    /// The form's layout cached as an SRF file (the host form's XML) in the add-on's SRF folder, one per form
    /// type: written when a form built by its code opens while BxApplication.SaveToSRF is on; a form that allows
    /// it (AllowLoadingFromSRF) is created from it while LoadFromSRFWhenAvailable is on.
    /// </summary>
    public partial class BxFormUI
    {
        /// <summary>The host form was created from its SRF file: it holds the items, data sources and valid values; the code takes them over.</summary>
        public bool CreatedFromSRFFile { get; private set; }

        private string SRFFile
        {
            get { return Path.Combine(App.SRFDirectory, myTypeID + ".srf"); }
        }

        /// <summary>The XML to create the host form from, null when the form is built by its code.</summary>
        private string ReadSRFFile()
        {
            if (!App.LoadFromSRFWhenAvailable || !AllowLoadingFromSRF || !File.Exists(SRFFile))
                return null;
            LoadedFromSRF = CreatedFromSRFFile = true;
            return File.ReadAllText(SRFFile);
        }

        private void SaveToSRFFile()
        {
            if (LoadedFromSRF || !AllowLoadingFromSRF || !App.SaveToSRF)
                return;
            Directory.CreateDirectory(App.SRFDirectory);
            File.WriteAllText(SRFFile, mySBOForm.GetAsXML());
        }
    }
}
