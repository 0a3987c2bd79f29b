/*
 * Converts a .resx XML file into a binary .resources file. A single argument carries five
 * '?'-separated fields: source path, output folder, mode, name and version. In "Read" mode the
 * source is first patched in place, rewriting System.Drawing assembly references to one fixed full
 * name. It is saved before ResXResourceReader opens the same path, so the conversion sees the
 * patched names.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Resources;


namespace CreateResource
{
    class Program
    {
        static void Main(string[] args)
        {
            string fPath = string.Empty;
            string tempFolder = string.Empty;
            string execute = string.Empty;
            string folder = string.Empty;
            string version = string.Empty;

            if (args.Length>0)
            {
                 // Fields map by position, so an argument with fewer than five parts throws
                 // IndexOutOfRangeException.
                 string[] paramArr = args[0].Split('?');
                 fPath = paramArr[0];
                 tempFolder = paramArr[1];
                 execute = paramArr[2];
                 folder = paramArr[3];
                 version = paramArr[4];

                 Console.WriteLine(fPath);
                 Console.WriteLine(tempFolder);
                 Console.WriteLine(execute);
                 Console.WriteLine(folder);
                 Console.WriteLine(version);
            }

            if (fPath != null)
            {
                // With no arguments fPath stays empty, File.Exists returns false and nothing is
                // written.
                if (File.Exists(fPath))
                {
                    if (tempFolder != null && execute != null && execute == "Read")
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.Load(fPath);
                        var root = xmlDoc.SelectSingleNode("root");

                        // Only the direct children of root are visited, so nested assembly
                        // elements are left as they are.
                        foreach (XmlNode node in root)
                        {
                            if (node.Name=="assembly" && node.Attributes["name"].Value.StartsWith("System.Drawing", StringComparison.InvariantCulture))
                            {
                                node.Attributes["name"].Value = "System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
                            }

                        }
                        xmlDoc.Save(fPath);

                        // For example, "C:\out", "App" and "1.0" give "C:\out\App.1.0.resources".
                        string destFileName = string.Format("{0}\\{1}.{2}.resources",tempFolder,folder,version);
                        if (File.Exists(destFileName))
                        {
                            // An existing output file is removed before the writer creates it.
                            File.Delete(destFileName);
                        }

                        using (ResourceWriter rwResource = new ResourceWriter(destFileName))
                        {
                            using (ResXResourceReader rrResources = new ResXResourceReader(fPath))
                            {
                                IDictionaryEnumerator ide = rrResources.GetEnumerator();
                                while (ide.MoveNext())
                                {
                                    DictionaryEntry de = (DictionaryEntry)ide.Current;
                                    // Each entry is copied under its key as a string, and the
                                    // writer emits the file when it is disposed at the end of the
                                    // outer using.
                                    rwResource.AddResource(de.Key.ToString(), de.Value);
                                }
                            }
                        }
                    }
                }
            }   


        }
    }
}
