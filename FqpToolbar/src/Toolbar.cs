/*
 * Adds or removes one launcher button in a toolbar XML file, driven by command-line switches. Main
 * parses the arguments into shared static settings (install path, language, silent mode), then
 * either calls Remove or makes sure the file exists, creating it through Create after a prompt,
 * before calling Add. Add and Remove both identify the button by the toolTip text, so that string
 * is what makes an install detectable and undoable. Failures are caught and reported through
 * displayError rather than thrown.
 */
using System;

using System.Windows.Forms;

using System.Xml;

using System.IO;



namespace FqpToolbar
{
    class Toolbar
    {
        private static String appName     = "FQP Assistant";
        private static String fileName    = @"c:\fp\swdir\VPToolbar.xml";
        private static String appPath     = @"c:\fp\swdir\SYTAVEL_Apps\FQP";
        private static String application = @"\fqp.exe";
        private static String icon        = @"\fqp.bmp";
        /// <summary>
        /// Marker text written into the button's ToolTip; Add and Remove match on it, so changing
        /// it orphans buttons already installed.
        /// </summary>
        private static String toolTip     = "SYTAVEL " + appName;
        private static String lang        = "en";
        private static String errorReport = @"support@vendor.example";
        private static Boolean silent      = false;


        
        /// <summary>
        /// Arguments are tested by substring, so one argument can set several flags. Later
        /// arguments overwrite earlier ones, and within one argument "-en" is checked after
        /// "-cz"/"-cs", so it wins.
        /// </summary>
        static void Main(string[] args)
        {
            Boolean uninstall = false;
            foreach( String arg in args )
            {
                // Any argument containing a drive separator becomes the install folder, e.g.
                // "d:\apps\FQP" later yields Action "d:\apps\FQP\fqp.exe" and Picture
                // "d:\apps\FQP\fqp.bmp".
                if (arg.Contains(":\\")             )  appPath   = arg;
                if (arg.ToLower().Contains("-u")    )  uninstall = true;
                if (arg.ToLower().Contains("-cz") |
                    arg.ToLower().Contains("-cs")   )  lang      = "cs";
                if (arg.ToLower().Contains("-en")   )  lang      = "en";
                if (arg.ToLower().Contains("silent"))  silent    = true;
            }
            
            if (uninstall) 
            {
                Remove();
                return;
            }
            else
            {
                // If the file is missing and the user declines creation, or creation fails, Add is
                // skipped entirely.
                if (!File.Exists(fileName)) if (!Create()) return;
                Add();
            }
        }

        static void Add()
        {
            String addedMsg = appName + " shortcut added to Galileo Desktop Toolbar";
            String installedMsg = appName + " shortcut already installed in Galileo Desktop toolbar";

            if (lang == "cs")
            {
                addedMsg = "Odkaz na aplikaci " + appName + " přidán do nabídky Galileo Desktopu";
                installedMsg = "Nabídka Galileo Desktopu již odkaz na aplikaci " + appName + " obsahuje";
            }

             XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(fileName);
                // Duplicate check scans the whole serialized document for the tooltip text, not
                // only ToolTip elements, so any occurrence counts as already installed.
                if (!doc.OuterXml.Contains(toolTip))
                {
                    XmlNode newElem = doc.CreateElement("Button");

                    XmlNode pictureElem   = doc.CreateElement("Picture");
                    XmlNode pictureText   = doc.CreateCDataSection(appPath + icon);
                    newElem.AppendChild(pictureElem);
                    pictureElem.AppendChild(pictureText);

                    XmlNode transElem     = doc.CreateElement("Transparent");
                    transElem.InnerText = "Y";
                    newElem.AppendChild(transElem);

                    XmlNode typeElem      = doc.CreateElement("ActionType");
                    typeElem.InnerText = "E";
                    newElem.AppendChild(typeElem);

                    XmlNode exeElem       = doc.CreateElement("Action");
                    XmlNode exeText       = doc.CreateCDataSection(appPath + application);
                    newElem.AppendChild(exeElem);
                    exeElem.AppendChild(exeText);

                    XmlNode argElem       = doc.CreateElement("Argument");
                    // An empty CDATA section keeps the Argument element present with no arguments.
                    XmlNode argText       = doc.CreateCDataSection("");
                    newElem.AppendChild(argElem);
                    argElem.AppendChild(argText);
                

                    XmlNode ttipElem      = doc.CreateElement("ToolTip");
                    XmlNode ttipText      = doc.CreateCDataSection(toolTip);
                    newElem.AppendChild(ttipElem);
                    ttipElem.AppendChild(ttipText);
                
                    // The button goes under the root's last child; in a file built by Create that
                    // is the Buttons element.
                    doc.DocumentElement.LastChild.AppendChild(newElem);
                    doc.Save(fileName);

                     // This confirmation is shown even in silent mode; only the already-installed
                     // message is suppressed.
                     MessageBox.Show( addedMsg, "   Galileo Desktop", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                }
                else if (!silent)
                {
                    MessageBox.Show(installedMsg, "   Galileo Desktop", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                
             }
             catch (Exception ex) { displayError(ex, "adding"); }

       }




        static void Remove()
        {
            String notfoundMsg = appName + " shortcut not found in Galileo Desktop Toolbar";
            String foundMsg = appName + " shortcut removed";

            if (lang == "cs")
            {
                notfoundMsg = "Odkaz na aplikaci " + appName + " není v nabídce Galileo Desktopu nainstalovaný";
                foundMsg = "Odkaz na aplikaci " + appName + " odstraněn";
            }

            XmlDocument doc = new XmlDocument();
            bool found = false;
            try
            {
                if (File.Exists(fileName))       // if custom toolabr not exists, skip it
                {
                    doc.Load(fileName);
                    // Every ToolTip element in the document is checked; the first one containing
                    // the marker is treated as the installed button.
                    XmlNodeList nodeList = doc.SelectNodes("//ToolTip");
                    foreach (XmlNode node in nodeList)
                    {
                        if (node.OuterXml.Contains(toolTip))
                        {
                            found = true;
                            // Removes the whole Button (the ToolTip's parent) from its container,
                            // then saves immediately.
                            node.ParentNode.ParentNode.RemoveChild(node.ParentNode);
                            doc.Save(fileName);

                            if (! silent)
                            {
                                MessageBox.Show( foundMsg, "   Galileo Desktop", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                            // Only the first matching button is removed per run.
                            break;
                        }
                    }
                }
                // A missing file leaves found false, so it reports the same as a file without the
                // button.
                if (! found && !silent)
                {
                    MessageBox.Show( notfoundMsg, "   Galileo Desktop", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            catch (Exception ex) { displayError(ex, "removing"); }
        }

        static void displayError(Exception ex, String action)
        {

            // The action word ("adding" or "removing") is spliced into the sentence.
            MessageBox.Show("Error detected while " + action +" icon:\n"+ ex.Message + "\n\nPlease report this error to "+ errorReport, "   *** ABORTED ***", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Returns true only when the user agreed and the new file was saved; Main relies on false
        /// to skip Add.
        /// </summary>
        static Boolean Create()
        {
            String createMsg = "Galileo Desktop Toolbar not found.\n\nCreate new Toolbar?";
            if (lang == "cs") createMsg = "Soubor s nabídkou Galileo Desktopu neexistuje.\n\nMám vytvořit nový?";

            DialogResult result = MessageBox.Show(createMsg, "   Missing Desktop Toolbar", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (result == DialogResult.No) return false;

            try
            {
                XmlDocument doc = new XmlDocument();
                // Builds a skeleton with 32-pixel bitmap sizes and an empty Buttons element
                // appended last, which is where Add inserts new buttons.
                XmlNode rootNode = doc.AppendChild(doc.CreateElement("ViewpointToolbar"));

                XmlNode xSizeNode = rootNode.AppendChild(doc.CreateElement("BitmapSizeX"));
                xSizeNode.InnerText = "32";
                XmlNode ySizeNode = rootNode.AppendChild(doc.CreateElement("BitmapSizeY"));
                ySizeNode.InnerText = "32";

                rootNode.AppendChild(doc.CreateElement("Buttons"));

                doc.Save(fileName);
                return true;
             }
             catch (Exception ex) { displayError(ex, "adding"); return false; }

        }
    }
}
