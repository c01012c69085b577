/*
 * Stores a level's three scoring points behind the generic FirstPoint, SecondPoint and ThirdPoint
 * properties, together with XML reading, writing and cloning. LevelProgress picks the subclass
 * from the level type and serializes it with an XmlSerializer for its runtime type, which calls
 * these WriteXml and ReadXml methods on an element named after the class. UnknownProgress keeps
 * the points in auto-properties and writes nothing. The other classes map the points onto named
 * fields that they write as attributes.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

public abstract class LevelProgressDetail : IXmlSerializable, ICloneable
{
	public XmlSchema GetSchema()
	{
		// Returning null is the usual IXmlSerializable choice when no schema is supplied.
		return null;
	}

	public abstract void WriteXml( XmlWriter writer );

	public abstract void ReadXml( XmlReader reader );
	
	public abstract bool FirstPoint
	{
		get;
		set;
	}
	
	public abstract bool SecondPoint
	{
		get;
		set;
	}
	
	public abstract bool ThirdPoint
	{
		get;
		set;
	}

	public abstract object Clone();
}

[Serializable]
public class UnknownProgress : LevelProgressDetail
{
	/// <summary>
	/// Nothing is written or read, so the points of an unknown-type level are lost across a save
	/// and load.
	/// </summary>
	public override void WriteXml( XmlWriter writer ) {}
	public override void ReadXml( XmlReader reader ) {}

	public override bool FirstPoint
	{
		get;
		set;
	}
	
	public override bool SecondPoint
	{
		get;
		set;
	}
	
	public override bool ThirdPoint
	{
		get;
		set;
	}

	public override object Clone()
	{
		// A new object is built and the three values copied, so the clone shares nothing with this
		// object.
		UnknownProgress clone = new UnknownProgress();
		clone.FirstPoint = this.FirstPoint;
		clone.SecondPoint = this.SecondPoint;
		clone.ThirdPoint = this.ThirdPoint;
		return clone;
	}
}

[Serializable]
public class PlatformProgress : UnknownProgress
{
	public bool allOrbsCollected = false;
	public bool animalCollected = false;
	public bool didntLoseHeart = false;

	public override void WriteXml( XmlWriter writer )
	{
		// Only attributes are written, onto the element that the serializer has already opened.
		writer.WriteAttributeString( "allOrbsCollected", allOrbsCollected.ToString() );
		writer.WriteAttributeString( "animalCollected", animalCollected.ToString() );
		writer.WriteAttributeString( "didntLoseHeart", didntLoseHeart.ToString() );
	}
	
	public override void ReadXml( XmlReader reader )
	{
		// When an attribute is missing or unparsable, TryParse sets its out field to false.
		bool.TryParse( reader["allOrbsCollected"], out allOrbsCollected );
		bool.TryParse( reader["animalCollected"], out animalCollected );
		bool.TryParse( reader["didntLoseHeart"], out didntLoseHeart );
	}
	
	public override bool FirstPoint
	{
		get { return allOrbsCollected; }
		set { allOrbsCollected = value; }
	}
	
	public override bool SecondPoint
	{
		get { return animalCollected; }
		set { animalCollected = value; }
	}
	
	public override bool ThirdPoint
	{
		get { return didntLoseHeart; }
		set { didntLoseHeart = value; }
	}

	public override object Clone()
	{
		// All of the state is bool fields, so a memberwise copy is a full copy.
		return this.MemberwiseClone();
	}

}

[Serializable]
public class SpaceProgress : UnknownProgress
{
	public bool oneStar = false;
	public bool twoStars = false;
	public bool threeStars = false;

	public override bool FirstPoint
	{
		get { return oneStar; }
		set { oneStar = value; }
	}
	
	public override bool SecondPoint
	{
		get { return twoStars; }
		set { twoStars = value;}
	}
	
	public override bool ThirdPoint
	{
		get { return threeStars; }
		set { threeStars = value; }
	}

	public override void WriteXml( XmlWriter writer )
	{
		writer.WriteAttributeString( "oneStar", oneStar.ToString() );
		writer.WriteAttributeString( "twoStars", twoStars.ToString() );
		writer.WriteAttributeString( "threeStars", threeStars.ToString() );
	}

	public override void ReadXml( XmlReader reader )
	{
		bool.TryParse( reader["oneStar"], out oneStar );
		bool.TryParse( reader["twoStars"], out twoStars );
		bool.TryParse( reader["threeStars"], out threeStars );
	}

	public override object Clone()
	{
		return this.MemberwiseClone();
	}
}

[Serializable]
public class FallingProgress : UnknownProgress
{
	/// <summary>
	/// Same layout as SpaceProgress, but as a separate class its element is named
	/// "FallingProgress". LevelProgress.ReadXml compares that name with the detail type, so saved
	/// data stays tied to the right type.
	/// </summary>
	public bool oneStar = false;
	public bool twoStars = false;
	public bool threeStars = false;

	public override bool FirstPoint
	{
		get { return oneStar; }
		set { oneStar = value; }
	}
	
	public override bool SecondPoint
	{
		get { return twoStars; }
		set { twoStars = value;}
	}
	
	public override bool ThirdPoint
	{
		get { return threeStars; }
		set { threeStars = value; }
	}

	public override void WriteXml( XmlWriter writer )
	{
		writer.WriteAttributeString( "oneStar", oneStar.ToString() );
		writer.WriteAttributeString( "twoStars", twoStars.ToString() );
		writer.WriteAttributeString( "threeStars", threeStars.ToString() );
	}

	public override void ReadXml( XmlReader reader )
	{
		bool.TryParse( reader["oneStar"], out oneStar );
		bool.TryParse( reader["twoStars"], out twoStars );
		bool.TryParse( reader["threeStars"], out threeStars );
	}

	public override object Clone()
	{
		return this.MemberwiseClone();
	}
}
