/*
 * Loads one language's strings from an XML file into a static dictionary and looks them up by id.
 * setLanguage must run first, and it reloads only when the language changes.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class Lang
{
	private static XmlTextReader reader;
	private static Dictionary<string, string> dictionary;
	private static string currentLang;
	private static string currentElement;

	public static void setLanguage(string language)
	{
		if(currentLang != language)
		{
			dictionary = new Dictionary<string, string>();
			currentLang = language;
			reader = new XmlTextReader("Assets/PluginPack/Xmls/lang.xml");
			reader.XmlResolver = null;
			bool langFound = false;
			bool langCompleted = false;
			bool setElement = false;
			
			while(reader.Read() && !langCompleted)
			{
				if(!langFound)
				{
					// Nodes before the element named after the language are skipped, and reading
					// stops at that element's end tag.
					if(reader.NodeType == XmlNodeType.Element && reader.Name == language)
					{
						langFound = true;
					}
					continue;
				}
				else
				{
					switch(reader.NodeType)
					{
						case XmlNodeType.Element:
							if(reader.Name == "string")
							{
								setElement = true;
								// The first attribute's value becomes the key and the first text
								// inside becomes its value; a repeated key throws from Add.
								reader.MoveToNextAttribute();
								currentElement = reader.Value;
							}
							else{
								setElement = false;
							}
							break;
						case XmlNodeType.Text:
							if(setElement == true)
							{
								dictionary.Add(currentElement, reader.Value);
							}
							setElement = false;
							break;
						case XmlNodeType.EndElement:
							if(reader.Name == language)
							{
								langCompleted = true;
							}
							break;
					}
				}
			}
			reader.Close();
		}
	}
	
	public static string getString(string stringId)
	{
		if(dictionary.ContainsKey(stringId))
		{
			return dictionary[stringId];
		}
		else
		{
			// Missing ids come back wrapped, so "title" gives "<title>".
			return "<"+stringId+">";
		}
	}
}
