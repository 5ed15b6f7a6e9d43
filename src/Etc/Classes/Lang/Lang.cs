/*
 * Loads one language's strings from an XML text asset under Resources into a name-to-text table
 * and answers lookups by name. The constructor calls setLanguage, so the table is filled before
 * any lookup.
 */
using System.Collections;
using System.Xml;
using UnityEngine;

namespace Etc.Classes.Lang
{
    public class Lang
    {
        private Hashtable Strings;
        public Lang(string path, string language)
        {
            setLanguage(path, language);
        }

        public void setLanguage(string file_name, string language)
        {
            TextAsset source_data = Resources.Load<TextAsset>(file_name);
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(source_data.text);

            Strings = new Hashtable();

            XmlElement root = doc.DocumentElement;    //DocumentElement : get xml root

            // Takes the first element named after the language anywhere under the root. Each
            // child's tag becomes a key, and a repeated tag makes Hashtable.Add throw.
            XmlNodeList nodes = root.GetElementsByTagName(language)[0].ChildNodes;
            foreach (XmlNode node in nodes)
            {
                Strings.Add(node.Name, node.InnerText);
            }
        }

        public string getString(string name)
        {
            if (!Strings.ContainsKey(name))
            {
                return string.Empty;
            }

            return Strings[name].ToString();
        }

        public int getStringNum()
        {
            return Strings.Count;
        }
    }
}
