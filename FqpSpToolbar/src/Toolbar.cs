/*
 * Registers or unregisters a custom quick command in up to two XML trigger files: a shared one
 * found by a recursive search under Program Files, and a per-user one under the roaming
 * application data folder. Main locates the files, picks install or uninstall from the arguments,
 * and calls Add or Remove once for each file found. Each helper returns an English phrase rather
 * than a status code. Main joins these phrases into the message, then scans that text to choose
 * the hints and the icon.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace FqpSpToolbar
{
    class Toolbar
    {
        static string appName = "FQP Assistant";
        /// <summary>
        /// RegExp doubles as the marker both helpers look for: Add treats its presence anywhere in
        /// the file as already installed, and Remove matches it inside RegExp elements.
        /// </summary>
        static string RegExp = "#FQP";
        static string Keyword = "FQP";
        static string FullPath = @"C:\fp\swdir\SYTAVEL_Apps\FQP\fqp.exe";
        static string triggersFileName = @"QuickCommandsTriggers.xml";
        static string errorReport = @"support@helpdesk.example";

        static void Main(string[] args)
        {
            MessageBoxIcon mbIcon = MessageBoxIcon.Asterisk;
            string userName = Environment.UserName;
            string triggersPathUser = "";
            string triggersPath = "";
            // find common triggers file
            try
            {
                // GetFiles searches every subfolder, and FirstOrDefault keeps only the first hit,
                // giving null when there is none; a missing folder or an unreadable subfolder
                // throws, and the empty catch leaves the path empty.
                triggersPath = (Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\travelport", triggersFileName, SearchOption.AllDirectories)).FirstOrDefault();
                // File.Exists returns false for null, so a search with no match also ends as the
                // empty string that the later checks test for.
                if (!File.Exists(triggersPath)) triggersPath = "";
            }
            catch { }
            // find user profile triggers file
            try {
                triggersPathUser = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Travelport\Smartpoint\" + triggersFileName;
                if (!File.Exists(triggersPathUser)) triggersPathUser = "";
            }
            catch { }

            Boolean uninstall = false, silentLaunch = false;
            foreach (string arg in args) {
                // Matching is a case-insensitive substring test, so "-U", "/silent" or
                // "--unsilent" all count, and one argument can set both flags.
                if (arg.ToLower().Contains("-u")) uninstall = true;
                if (arg.ToLower().Contains("silent")) silentLaunch = true;
            }       
            string res = "";
            string resMessage = "";
            if (uninstall) {
                if (!string.IsNullOrEmpty(triggersPath))
                {
                    res = Remove(triggersPath);
                    // A file that can't be read or saved gives a phrase naming the error, shown like
                    // any other result.
                    if (res != "failed") resMessage = appName + " " + res + " default Quick Commands";
                }
                if (!string.IsNullOrEmpty(triggersPathUser))
                {
                    res = Remove(triggersPathUser);
                    if (res != "failed")
                    {
                        if (!string.IsNullOrEmpty(resMessage)) resMessage += "\n";
                        resMessage += appName + " " + res + " Quick Commands for user " + userName;
                    }
                }
                // Reached only when neither file was found, since any phrase from Remove yields a
                // non-empty message.
                if (string.IsNullOrEmpty(resMessage)) resMessage = "Smartpoint configuration file not found";
                // The silent flag is read only here, so a silent install still shows its message.
                if (silentLaunch) resMessage="";
            }
            else
            {
                if (!string.IsNullOrEmpty(triggersPath))
                {
                    res = Add(triggersPath);
                    if (res != "failed") resMessage = appName + " " + res + " default Quick Commands";
                }
                if (!string.IsNullOrEmpty(triggersPathUser))
                {
                    res = Add(triggersPathUser);
                    if (res != "failed")
                    {
                        if (!string.IsNullOrEmpty(resMessage)) resMessage += "\n";
                        resMessage += appName + " " + res + " Quick Commands for user " + userName;
                    }
                }
                if (string.IsNullOrEmpty(resMessage)) resMessage = "Smartpoint configuration file not found";
            }
            // Both messages are built from the returned phrases, so changing "added to", "file
            // not found" or "could not be" in Add, Remove or Main silently drops the restart or
            // contact hint.
            if (resMessage.Contains("added to")) resMessage += "\n\nPlease restart Smartpoint";
            // A per-file "not found in" from Remove does not contain "file not found", so only the
            // no-file message and helper exceptions get the contact hint; a mixed result, such as
            // one add and one failure, gets both hints.
            if (resMessage.Contains("file not found") || resMessage.Contains("could not be"))
            {
                resMessage += "\n\nPlease contact administrator " + errorReport;
                mbIcon = MessageBoxIcon.Exclamation;
            }
            // An empty message, as after a silent uninstall, shows no dialog.
            if (!string.IsNullOrEmpty(resMessage)) MessageBox.Show(resMessage, "   Smartpoint", MessageBoxButtons.OK, mbIcon);
        }

        /// <summary>
        /// Loads the file, appends one Command element holding the fixed settings to the document
        /// root, and saves it in place; any load or save exception becomes a "could not be added"
        /// phrase that embeds the exception text.
        /// </summary>
        private static string Add(string fileName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load(fileName);
                // This is a plain substring test over the whole serialized document, so the marker
                // appearing in any other command or comment also counts as installed.
                if (!xmlDoc.OuterXml.Contains(RegExp))
                {
                    XmlElement commandElement = xmlDoc.CreateElement("Command");
                    commandElement.SetAttribute("Name", Keyword);
                    XmlNode node = xmlDoc.CreateElement("Connection"); node.InnerText = @"Both"; commandElement.AppendChild(node);
                    node = xmlDoc.CreateElement("RegExp"); node.InnerText = RegExp; commandElement.AppendChild(node);
                    node = xmlDoc.CreateElement("Keyword"); node.InnerText = Keyword; commandElement.AppendChild(node);
                    node = xmlDoc.CreateElement("Type"); node.InnerText = "EXE"; commandElement.AppendChild(node);
                    node = xmlDoc.CreateElement("HasMenuItem"); node.InnerText = "True"; commandElement.AppendChild(node);
                    node = xmlDoc.CreateElement("FullPath"); node.InnerText = FullPath; commandElement.AppendChild(node);
                    node = xmlDoc.CreateElement("FavoriteMenu"); node.InnerText = "1"; commandElement.AppendChild(node);
                    node = xmlDoc.CreateElement("Category"); node.InnerText = "Air"; commandElement.AppendChild(node);
                    node = xmlDoc.CreateElement("UseExternalBrowser"); node.InnerText = "False"; commandElement.AppendChild(node);
                    xmlDoc.DocumentElement.AppendChild(commandElement);
                    xmlDoc.Save(fileName);
                    return "added to";
                }
                else return "already installed in";
            }
            catch (Exception ex) { return "could not be added (" + ex.Message + ") to"; }
        }

        /// <summary>
        /// Finds every RegExp element at any depth, deletes the enclosing element of the first one
        /// whose markup contains the marker, saves, and returns; further matching commands stay in
        /// the file until the next run.
        /// </summary>
        private static string Remove(string fileName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try {
                xmlDoc.Load(fileName);
                XmlNodeList xmlNodeList = xmlDoc.SelectNodes("//RegExp");
                foreach (XmlNode node in xmlNodeList) {
                    if (node.OuterXml.Contains(RegExp)) { 
                      // Returning straight after the save means the loop never resumes after the
                      // tree has changed.
                      node.ParentNode.ParentNode.RemoveChild(node.ParentNode);
                      xmlDoc.Save(fileName);
                      return "removed from";
                    }
                }
                return "not found in";
            }
            catch (Exception ex) { return "could not be removed (" + ex.Message + ") from"; }
        }
    }
}
