using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;

namespace BxDALforSBODIAPI
{
    /// <summary>Helpers over the DI API company: the client's picture folders, business object keys, names.</summary>
    public static class BxUtility
    {
        public const string BXIMAGES_FOLDER = "BxImages";

        /// <summary>The client's picture folder (the company's attachments folder).</summary>
        public static string PathGetFullSBOBitMapDir(SAPbobsCOM.Company company)
        {
            return company.GetCompanyService().GetPathAdmin().AttachmentsFolderPath;
        }

        /// <summary>The add-on's own picture folder, inside the client's picture folder.</summary>
        public static string PathGetFullBxImagesDir(SAPbobsCOM.Company company)
        {
            return Path.Combine(PathGetFullSBOBitMapDir(company), BXIMAGES_FOLDER);
        }

        public static string PathGetFullBxImagePath(SAPbobsCOM.Company company, string fileName)
        {
            return Path.Combine(PathGetFullBxImagesDir(company), fileName ?? "");
        }

        public static string PathGetFullSBOImagePath(SAPbobsCOM.Company company, string fileName)
        {
            return Path.Combine(PathGetFullSBOBitMapDir(company), fileName ?? "");
        }

        /// <summary>The background picture of the add-on's reports.</summary>
        public static string PathGetFullBackReportPath(SAPbobsCOM.Company company)
        {
            return PathGetFullBxImagePath(company, "BackReport.bmp");
        }

        /// <summary>
        /// A value of a business object's key as the client hands it over: the XML of the key
        /// (&lt;DocumentParams&gt;&lt;DocEntry&gt;12&lt;/DocEntry&gt;&lt;/DocumentParams&gt;), or the bare value.
        /// </summary>
        public static string GetBusinessObjectKeyTagValue(string objectKey, string tagName)
        {
            Match m = Regex.Match(objectKey ?? "", "<" + Regex.Escape(tagName) + ">([^<]*)</" + Regex.Escape(tagName) + ">");
            if (m.Success)
                return m.Groups[1].Value.Trim();
            if ((objectKey ?? "").IndexOf('<') < 0)
                return (objectKey ?? "").Trim();
            throw new ArgumentException("no " + tagName + " in the object key " + objectKey, "tagName");
        }

        /// <summary>An employee's full name: first, middle and last name, last name first in Hungarian.</summary>
        public static string ConcatenateFullName(string firstName, string middleName, string lastName, Enum language)
        {
            bool lastNameFirst = language != null && language.ToString() == "Hungarian";
            string[] parts = lastNameFirst ? new[] { lastName, firstName, middleName } : new[] { firstName, middleName, lastName };
            return String.Join(" ", Array.FindAll(parts, p => !String.IsNullOrEmpty(p) && p.Trim().Length > 0)).Trim();
        }

        /// <summary>The font of the client's forms (the stand-in client draws nothing: the system's dialog font).</summary>
        public static Font GetSBOFont()
        {
            return SystemFonts.DialogFont;
        }
    }
}
