using UnityEngine;
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

[Serializable]
public class LevelProgress : IXmlSerializable, ICloneable
{
	public bool completed = false;
	public LevelProgressDetail detail = null;

	public LevelDetails level = null;

	public LevelProgress() {
	}
	
	private LevelProgress( LevelDetails l, bool done ) {
		this.level = l;
		this.completed = done;
		buildDetail();
	}

	public LevelProgress( LevelDetails l ) : this(l, false) {
	}

	public XmlSchema GetSchema()
	{
		return null;
	}

	public void WriteXml( XmlWriter writer )
	{
		// This needs both level and detail to be set.
		writer.WriteAttributeString( "name", this.level.name );
		writer.WriteAttributeString( "completed", completed.ToString() );

		// write the LevelProgressDetail details.
		XmlSerializer serializer = new XmlSerializer(this.detail.GetType());
		serializer.Serialize( writer, this.detail );
	}
	
	public void ReadXml( XmlReader reader )
	{
		int depth = reader.Depth;
		string key = reader.GetAttribute("name");
		// if the levels progress file has a representation of a level
		// that is not currently defined in the game, simply skip over it.
		if( LevelManager.instance.Contains(key) ) {
			this.level = LevelManager.instance[key];
			bool.TryParse( reader["completed"], out this.completed );

			buildDetail();
			reader.Read();
			// The saved detail is read only if its element name matches the type for the level's
			// current kind. Otherwise the fresh defaults from buildDetail are kept.
			if( reader.Name == this.detail.GetType().Name ) {
				XmlSerializer serializer = new XmlSerializer(this.detail.GetType());
				this.detail = serializer.Deserialize(reader) as LevelProgressDetail;
			}
		}
		else {
			reader.Read();
		}
		// The detail's ReadXml leaves its element unread, so the rest of this element is passed
		// over here and the reader ends after it, where the next LevelProgress begins.
		while( reader.Depth > depth ) reader.Read();
		if( reader.NodeType == XmlNodeType.EndElement ) reader.Read();
	}

	private void buildDetail()
	{
		switch( level.type ) {
		case LevelType.Platform:
			this.detail = new PlatformProgress();
			break;
		case LevelType.Space:
			this.detail = new SpaceProgress();
			break;
		case LevelType.Fall:
			this.detail = new FallingProgress();
			break;
		default:
			this.detail = new UnknownProgress();
			break;
		}
	}

	public object Clone()
	{
		LevelProgress clone = (LevelProgress)this.MemberwiseClone();
		// The detail is copied deeply, but level is shared, since level data is fixed.
		clone.detail = (LevelProgressDetail)detail.Clone();
		return clone;
	}

}
