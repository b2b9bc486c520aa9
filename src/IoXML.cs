/*
 * Looks up a named string in a set of XML text assets, trying each asset in order and returning
 * the inner text of the first match, or null if no asset has it.
 */
using System;
using System.Xml;
using System.IO;
using UnityEngine;

public class IoXML : MonoBehaviour {

    private XmlDocument xmlDocument;

    public string getText(string textName, TextAsset[] sprachDatei)
    {
        string text = null;

        xmlDocument = new XmlDocument();

        for (int i = 0; i < sprachDatei.Length; i++)
        {
            text = null;
            MemoryStream stream = new MemoryStream(sprachDatei[i].bytes);
            XmlReader reader = XmlReader.Create(stream);
            xmlDocument.Load(reader);

            try
            {
                // The XPath picks a resources/string element whose name attribute equals textName;
                // when none exists, SelectSingleNode returns null and reading InnerText throws,
                // which the catch absorbs.
                text = xmlDocument.SelectSingleNode("resources/string[@name='" + textName + "']").InnerText;
            }
            catch (NullReferenceException e)
            {
                e.ToString();
                // The error is logged only once the last asset has also lacked the entry.
                if (i == sprachDatei.Length - 1)
                {
                    Debug.LogError("Sprachtext " + textName + " fehlt. Fuegen Sie " + textName + " in alle Sprachvarianten einer Sprachdatei ein!");
                }
            }

            if (text != null)
                return text;
        }

        return null;
    }
}
