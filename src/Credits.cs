/*
 * Loads the credits roll once from the "Credits" text asset in Resources and turns each group
 * element into a Group holding a font, size, color and text. Attributes that are left out keep the
 * defaults set in the Group constructor. LoadCredits only loads while creditGroups is null, so a
 * missing asset leaves it null and a later call tries again.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

using Group = Credits.Group;
using GroupList = System.Collections.Generic.List<Credits.Group>;

public static class Credits
{
	private const string creditsFileName = "Credits.xml";

	public class Group
	{
		public TextFont font;
		public float size;
		public Color color;
		public string text;

		public Group() {
			this.font = TextFont.font1;
			// A group with no size attribute uses 0.6.
			this.size = 0.6f;
			this.color = Color.white;
			this.text = string.Empty;
		}
	}

	public enum TextFont
	{
		font1,
		font2,
		font3
	}

	public static Group[] creditGroups;


	public static void LoadCredits()
	{
		// if it isn't null we already loaded credits, reload is a slow operation, no need for it
		if( creditGroups == null ) {
			// Resources.Load takes a path without an extension, so "Credits.xml" becomes
			// "Credits".
			LoadFromXML( Path.GetFileNameWithoutExtension(creditsFileName) );
		}
	}

	private static void LoadFromXML(string path)
	{
		Debug.Log( "Loading credits data from "+path );

		TextAsset credits = Resources.Load(path) as TextAsset;

		if( credits != null ) {
			// load doc
			XmlDocument doc = new XmlDocument();
			doc.LoadXml( credits.text );

			XmlNodeList groups = doc.GetElementsByTagName( "group" );

			// GetElementsByTagName finds every group element at any depth, in document order.
			creditGroups = new Group[groups.Count];

			for( int i =0 ; i < groups.Count; ++i ) {
				creditGroups[i] = new Group();

				XmlAttribute fontAttr = groups[i].Attributes["font"];
				if( fontAttr != null ) {
					// The match ignores case, so "Font2" gives font2. A name that is not in
					// TextFont throws.
					creditGroups[i].font = (TextFont)Enum.Parse( typeof(TextFont), fontAttr.Value, true );
				}

				XmlAttribute sizeAttr = groups[i].Attributes["size"];
				if( sizeAttr != null ) {
					// The size is written with a decimal point whatever the device's locale.
					creditGroups[i].size = float.Parse(sizeAttr.Value, System.Globalization.CultureInfo.InvariantCulture);
				}


				XmlAttribute colorAttr = groups[i].Attributes["color"];
				if( colorAttr != null ) {
					// Only "black" gives black. Any other value, including unknown names, gives
					// white.
					switch( colorAttr.Value ) {
					case "black":
						creditGroups[i].color = Color.black;
						break;
					case "white":
					default:
						creditGroups[i].color = Color.white;
						break;
					}
				}

				// Every group needs a text attribute: without one the indexer yields null and
				// reading Value throws.
				creditGroups[i].text = groups[i].Attributes["text"].Value;
			}
		}
		else {
			Debug.LogError( "Credits data not found." );
		}
	}
}
