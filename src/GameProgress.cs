/*
 * Holds the player's saved progress: counters, menu notice flags, one LevelProgress per level, and
 * sets of collected hearts, orb boxes, pedestals, items, tome pages, abilities and baby book
 * unlocks, plus purchases with an active flag. A single shared instance is created on first access
 * by loading progress.xml from the persistent data path, or by building a fresh object when the
 * file is absent. Save writes the object through XmlSerializer, which calls WriteXml, then keeps a
 * deep clone as the snapshot that Revert restores. Building an object calls Pad, which reads
 * LevelManager.instance, so LevelManager must be ready before the first access.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

[Serializable]
public sealed class GameProgress : IXmlSerializable, ICloneable
{
	public const string progressFileName = "progress.xml";
	/// <summary>
	/// Used only if set before LocalPath is first read. After that the combined path is cached, so
	/// later changes have no effect.
	/// </summary>
	public static string persistentDataPath = null;

	public static bool cloudSave = false;
	/// <summary>
	/// Deep copy of the state at the last Save or TakeSnapshot. Revert copies from it.
	/// </summary>
	static GameProgress snapshot = null;

	class GameProgressInstance
	{
		static GameProgressInstance() {}
		// this should never be null, because this class isn't instantiated
		// until the static instance property is accessed, then the static
		// instance constructor is created that sets this member variable.
		// that's why we don't worry about it being null when it is returned
		// by the instance property too.
		internal static GameProgress instance = LoadFromPath( LocalPath );
	}

	public static GameProgress instance
	{
		get { return GameProgressInstance.instance; }
		// Only Revert replaces the shared object. Callers that kept the old reference go on seeing
		// the old state.
		private set { GameProgressInstance.instance = value; }
	}
	
	static string _localPath = null;

	public static string LocalPath
	{
		get {
			if( _localPath == null ) {
				if( persistentDataPath == null ) persistentDataPath = Application.persistentDataPath;
				_localPath = Path.Combine( persistentDataPath, progressFileName );
			}
			return _localPath;
		}
	}

	public int longestSpace = 0;
	public int orbsCollected = 0;
	public int deathCount = 0;
	public int resetCount = 0;
	
	/// <summary>
	/// A notice flag is raised when a new pedestal, item, tome page or baby unlock is added with
	/// menuNotice true. ReadXml passes false, so loading never raises them.
	/// </summary>
	public bool noticeCutscenes = false;
	public bool noticeBabyBook = false;
	public bool noticeTome = false;
	public bool noticeCollection = false;

	HashSet<CollectibleAbility> abilities;
	/// <summary>
	/// Keyed by level name. Pad fills it for every level LevelManager knows, and ReadXml overwrites
	/// the entries found in the file.
	/// </summary>
	Dictionary<string, LevelProgress> levels;
	HashSet<string> hearts;
	HashSet<string> orbBoxes;
	HashSet<PedestalSlideshow.SetSlides> pedestals;	// Environmental slideshows that we've viewed
	
	Dictionary<string, bool> purchases; // name, active?
	HashSet<string> collection; // collectibles
	HashSet<string> tome;		// pages
	HashSet<string> babyBookUnlocks;

	/// <summary>
	/// A missing file gives a fresh object whose constructor has already run Reset, so its
	/// resetCount is 1. The cast uses "as", so a result that is not a GameProgress comes back as
	/// null.
	/// </summary>
	static GameProgress LoadFromPath( string path )
	{
		Debug.Log( "Attempting progress load from "+path );

		if( File.Exists(path) ) {
			XmlSerializer serializer = new XmlSerializer(typeof(GameProgress));
			
			using( FileStream file = new FileStream(path, FileMode.Open) ) {
				return (serializer.Deserialize( file )) as GameProgress;
			}
		}
		else {
			return new GameProgress();
		}
	}
	
	public static void CloudSync()
	{
	}

	public static void TakeSnapshot()
	{
		// Clone copies every collection, so later changes to instance do not reach the snapshot.
		snapshot = (GameProgress)instance.Clone();
	}

	public static void Revert()
	{
		// With no snapshot taken since startup, the saved file is reread, or a fresh object is
		// built when there is none.
		if( snapshot == null ) {
			snapshot = GameProgress.LoadFromPath( GameProgress.LocalPath );
		}

		// The snapshot is cloned again rather than handed out, so it stays unchanged and Revert
		// can be repeated.
		instance = (GameProgress)snapshot.Clone();
	}


	/// <summary>
	/// Gives this object its own empty collections. Clone relies on this because MemberwiseClone
	/// would otherwise leave the clone sharing every collection with its source.
	/// </summary>
	void Init()
	{
		this.levels = new Dictionary<string,LevelProgress>();
		this.abilities = new HashSet<CollectibleAbility>();
		this.hearts = new HashSet<string>();
		this.orbBoxes = new HashSet<string>();
		this.pedestals = new HashSet<PedestalSlideshow.SetSlides>();
		this.purchases = new Dictionary<string, bool>();
		this.collection = new HashSet<string>();
		this.tome = new HashSet<string>();
		this.babyBookUnlocks = new HashSet<string>();
	}

	/// <summary>
	/// Init must come first because Reset clears the collections and Pad fills levels.
	/// </summary>
	GameProgress()
	{
		Init();
		Reset();
	}

	/// <summary>
	/// Clears level progress, abilities, hearts, orb boxes, pedestals and collected items, then
	/// refills levels through Pad, so the indexer works for every known level afterward. Purchases,
	/// tome pages and baby book unlocks are kept, and resetCount goes up by one.
	/// </summary>
	public void Reset()
	{
		noticeCutscenes = false;
		noticeBabyBook = false;
		noticeCollection = false;
		
		longestSpace = 0;
		deathCount = 0;
		
		levels.Clear();
		abilities.Clear();
		hearts.Clear();
		orbBoxes.Clear();
		pedestals.Clear();
		collection.Clear();
		resetCount ++;

		Pad();
	}

	public void UnlockLevels()
	{
		foreach( var level in levels.Values ) {
			level.completed = true;
		}
	}

	public void GrantAllAbilites()
	{
		// Learns every CollectibleAbility value. Abilities already learned are ignored by the set.
		foreach( CollectibleAbility ability in Enum.GetValues(typeof(CollectibleAbility)) ) {
			Learn( ability );
		}
	}

	public void Save()
	{
		XmlSerializer serializer = new XmlSerializer(typeof(GameProgress));
		
		// FileMode.Create truncates an existing file before writing.
		using( FileStream file = new FileStream(LocalPath, FileMode.Create) ) {
			serializer.Serialize( file, this );
		}

		CopyToCloud();

		// Taking the snapshot after writing means a later Revert returns to exactly what was just
		// saved.
		TakeSnapshot();
	}
	
	static void CopyToCloud()
	{
	}

	public bool IsPreviousCompleted( string levelName )
	{
		// Index 0 is the first level and counts as open. -1 means LevelManager does not know the
		// name. Otherwise the level at index-1 is checked: for example, index 3 looks up the
		// completion of the level at index 2.
		int index = LevelManager.instance.IndexOf( levelName );

		if( index == 0 || levelName == "cutScene3" ) {
			return true;
		}
		else if( index == -1 ) {
			return false;
		}

		return levels[ LevelManager.instance[index-1].name ].completed;
	}

	public void Learn( CollectibleAbility ability )
	{
		abilities.Add( ability );
	}

	public bool IsLearned( CollectibleAbility ability )
	{
		return abilities.Contains( ability );
	}

	public void CollectHeart( string id )
	{
		// Empty ids are not recorded.
		if( id.Length > 0 && !hearts.Contains(id) ) {
			hearts.Add( id );
		}
	}

	public bool IsHeartCollected( string id )
	{
		return hearts.Contains(id);
	}
	
	public int HeartsCollected
	{
		get {
			return hearts.Count;
		}
	}

	public bool IsOrbBoxCollected( string id )
	{
		return orbBoxes.Contains(id);
	}

	public void CollectOrbBox( string id )
	{
		// Null or empty ids are not recorded.
		if( !string.IsNullOrEmpty(id) && !IsOrbBoxCollected(id) ) {
			orbBoxes.Add(id);
		}
	}

	
	public bool IsPedestalFound( PedestalSlideshow.SetSlides slides )
	{
		return pedestals.Contains( slides );
	}
	
	public void FindPedestal( PedestalSlideshow.SetSlides slides, bool menuNotice = true )
	{
		// Only the first find of a slideshow can raise noticeCutscenes.
		if( !IsPedestalFound(slides) ) {
			pedestals.Add( slides );
			if( menuNotice ) {
				noticeCutscenes = true;
			}
		}
	}
	
	public int PedestalCount
	{
		get {
			return pedestals.Count;
		}
	}
	
	
	public bool IsPurchaseActive( string id )
	{
		// Ids with no stored entry count as inactive.
		return purchases.ContainsKey(id) ? purchases[id] : false;
	}

	public bool IsPurchaseStored( string id )
	{
		return purchases.ContainsKey( id );
	}

	public bool IsPurchaseOrSuperStored( string id )
	{
		// Follows the supersededBy chain through PurchasableData. If A is superseded by B and B is
		// stored, A counts as stored even though A itself is absent. Each id in the chain must be
		// known to PurchasableData.
		return IsPurchaseStored( id ) || //if the asset contains it, then do the related purchases
		(string.IsNullOrEmpty(PurchasableData.instance[id].supersededBy) ? false : IsPurchaseOrSuperStored( PurchasableData.instance[id].supersededBy ));
	}

	public bool IsPurchaseObsolete( string id )
	{
		// An item is obsolete once the item named in its obsoletedBy, or anything that supersedes
		// that item, is stored.
		return string.IsNullOrEmpty(PurchasableData.instance[id].obsoletedBy) ? false : IsPurchaseOrSuperStored( PurchasableData.instance[id].obsoletedBy );
	}

	public void AddPurchase( string id, bool active = true )
	{
		// add not set
		bool state = false;
		// When the id is new, TryGetValue leaves state false, so adding it with active true still
		// reaches SetPurchaseActive below and applies the group rule. Adding it with active false
		// only stores the entry. An existing id already in the requested state is left untouched.
		if( !purchases.TryGetValue(id, out state) ) {
			purchases.Add( id, active );
		}

		if( state != active ) {
			// change of state
			SetPurchaseActive( id, active );
		}
	}

	public void RemovePurchase( string id )
	{
		if( purchases.ContainsKey(id) ) purchases.Remove( id );
	}

	public void SetPurchaseActive( string id, bool enable = true )
	{
		if( purchases.ContainsKey(id) ) {
			// The group rule applies only when enabling an id that PurchasableData knows.
			// Disabling just sets the entry to false.
			if( enable && PurchasableData.instance.Contains(id) ) {
				// grab the group name
				string groupName = PurchasableData.instance[id].group;
				
				// if we have a group string, then turn off any other purchases in the group
				if( !string.IsNullOrEmpty(groupName) ) {
					foreach( string purchaseID in purchases.Keys ) {
						// check group is in the stored purchases and the key's value is the correct group string
						if( groupName.Equals( PurchasableData.instance[purchaseID].group ) ) {
							// disable them
							purchases[purchaseID] = false;
						}
					}
				}
			}

			// Set last because the group pass above also turns this id off when it shares the
			// group.
			purchases[id] = enable;
		}
	}

	public bool AdRemovalPurchased
	{
		get {
			// Checks stored purchases whether or not they are active.
			foreach( string id in purchases.Keys ) {
				if( PurchasableData.instance.Contains( id ) && PurchasableData.instance[id].removesAds ) {
					return true;
				}
			}

			return false;
		}
	}

	public bool IsItemCollected( string id )
	{
		return collection.Contains( id );
	}

	public void AddCollectedItem( string id, bool menuNotice = true )
	{
		if( !IsItemCollected(id) ) {
			collection.Add( id );
			if( menuNotice ) {
				noticeCollection = true;
			}
		}
	}

	public int CollectionCount
	{
		get {
			return collection.Count;
		}
	}
	
	
	public bool IsTomePagePurchased( string id )
	{
		// Ids are lowercased on lookup and on add, so "Page1" and "page1" are the same page.
		return tome.Contains( id.ToLower() );
	}
	
	public void PurchaseTomePage( string id, bool menuNotice = true )
	{
		string cleansedID = id.ToLower();
		if( !IsTomePagePurchased(cleansedID) ) {
			tome.Add( cleansedID );
			if( menuNotice ) {
				noticeTome = true;
			}
		}
	}

	public int TomePageCount
	{
		get {
			return tome.Count;
		}
	}
	
	public bool IsBabyFound( string id )
	{
		return this.babyBookUnlocks.Contains( id );
	}

	public void AddBabyBookUnlock( string id, bool menuNotice = true )
	{
		if( !IsBabyFound(id) ) {
			this.babyBookUnlocks.Add( id );
			if( menuNotice ) {
				noticeBabyBook = true;
			}
		}
	}

	public int BabyBookCount
	{
		get {
			return this.babyBookUnlocks.Count;
		}
	}


	public bool IsHiddenPointCollected( LevelDetails level )
	{
		// Transmission parses hiddenItemName as a SetSlides name, and a name that is not in
		// SetSlides throws. Hidden kinds not listed here return false.
		switch( level.hidden ) {
		case LevelHidden.Transmission:
			return this.IsPedestalFound( (PedestalSlideshow.SetSlides)Enum.Parse(typeof(PedestalSlideshow.SetSlides), level.hiddenItemName) );
		case LevelHidden.Collection:
			return this.IsItemCollected( level.hiddenItemName );
		case LevelHidden.Heart:
			return this.IsHeartCollected( level.hiddenItemName );
		default:
			return false;
		}
	}

	void Pad()
	{
		// this adds entries to our progress list for new levels that
		// were added to the LevelManager since the progress was saved
		// (when we release an update)
		foreach( string key in LevelManager.instance.levelNames ) {
			if( !this.levels.ContainsKey(key) ) {
				// The new entry starts uncompleted, with a detail object chosen by the level's
				// type.
				this.levels.Add( key, new LevelProgress(LevelManager.instance[key]) );
			}
		}
	}

	public LevelProgress this[string levelName]
	{
		// Throws KeyNotFoundException for a name not in levels.
		get { return this.levels[levelName]; }
	}

	public int AbilityCount
	{
		get { return this.abilities.Count; }
	}


	public XmlSchema GetSchema()
	{
		return null;
	}
	
	public void WriteXml( XmlWriter writer )
	{
		// All attributes are written before any child element, as XmlWriter requires. Booleans
		// come out as "True" or "False", which bool.TryParse accepts.
		writer.WriteAttributeString( "orbsCollected", this.orbsCollected.ToString() );
		writer.WriteAttributeString( "deathCount", this.deathCount.ToString() );
		writer.WriteAttributeString( "longestSpace", this.longestSpace.ToString() );
		writer.WriteAttributeString( "resetCount", this.resetCount.ToString() );

		writer.WriteAttributeString( "noticeCutscenes", this.noticeCutscenes.ToString() );
		writer.WriteAttributeString( "noticeBabyBook", this.noticeBabyBook.ToString() );
		writer.WriteAttributeString( "noticeTome", this.noticeTome.ToString() );
		writer.WriteAttributeString( "noticeCollection", this.noticeCollection.ToString() );

		// write levels
		writer.WriteStartElement( "Levels" );

		// Each level is written as its own LevelProgress element through LevelProgress.WriteXml.
		XmlSerializer lpserializer = new XmlSerializer(typeof(LevelProgress));
		
		foreach( var pair in this.levels ) {
			lpserializer.Serialize( writer, pair.Value );
		}
		writer.WriteEndElement();
		
		// write hearts
		writer.WriteStartElement( "Hearts" );
		foreach( string item in this.hearts ) {
			writer.WriteStartElement( "Heart" );
			writer.WriteAttributeString( "name", item );
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
		
		// write OrbBoxes
		writer.WriteStartElement( "OrbBoxes" );
		foreach( string item in this.orbBoxes ) {
			writer.WriteStartElement( "OrbBox" );
			writer.WriteAttributeString( "name", item );
			writer.WriteEndElement();
		}
		writer.WriteEndElement();


		// write Pedestals
		writer.WriteStartElement( "Pedestals" );
		foreach( var item in pedestals ) {
			writer.WriteStartElement( "Pedestal" );
			// Enum values are stored by name and read back with Enum.Parse.
			writer.WriteAttributeString( "slides", item.ToString() );
			writer.WriteEndElement();
		}
		writer.WriteEndElement();


		// Purchases
		writer.WriteStartElement( "Purchases" );
		foreach( var item in purchases ) {
			writer.WriteStartElement( "Purchase" );
			writer.WriteAttributeString( "name", item.Key );
			writer.WriteAttributeString( "active", item.Value.ToString() );
			writer.WriteEndElement();
		}
		writer.WriteEndElement();

		// Collection
		writer.WriteStartElement( "Collection" );
		foreach( var item in collection ) {
			writer.WriteStartElement( "Item" );
			writer.WriteAttributeString( "name", item );
			writer.WriteEndElement();
		}
		writer.WriteEndElement();

		// Tome
		writer.WriteStartElement( "Tome" );
		foreach( var item in tome ) {
			writer.WriteStartElement( "Page" );
			writer.WriteAttributeString( "name", item );
			writer.WriteEndElement();
		}
		writer.WriteEndElement();

		// Abilities
		writer.WriteStartElement( "Abilities" );
		foreach( var item in abilities ) {
			writer.WriteStartElement( "Ability" );
			writer.WriteAttributeString( "name", item.ToString() );
			writer.WriteEndElement();
		}
		writer.WriteEndElement();

		// BabyBook
		writer.WriteStartElement( "BabyBook" );
		foreach( var item in babyBookUnlocks ) {
			writer.WriteStartElement( "Baby" );
			writer.WriteAttributeString( "name", item );
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}
	
	/// <summary>
	/// An attribute that is missing or does not parse leaves the value set at construction. ReadXml
	/// finds later sections with ReadToNextSibling, which only moves forward, so sections must come
	/// in the order WriteXml writes them. A section that is found replaces that collection, and a
	/// section that is absent leaves it as constructed.
	/// </summary>
	public void ReadXml( XmlReader reader )
	{
		int intValue = 0;
		bool boolValue = false;
		if( int.TryParse(reader["orbsCollected"], out intValue) ) {
			this.orbsCollected = intValue;
		}
		intValue = 0;
		if( int.TryParse(reader["deathCount"], out intValue) ) {
			this.deathCount = intValue;
		}
		intValue = 0;
		if( int.TryParse(reader["longestSpace"], out intValue) ) {
			this.longestSpace = intValue;
		}
		intValue = 0;
		if( int.TryParse(reader["resetCount"], out intValue) ) {
			this.resetCount = intValue;
		}
		intValue = 0;
		
		if( bool.TryParse(reader["noticeCutscenes"], out boolValue) ) {
			this.noticeCutscenes = boolValue;
		}
		boolValue = false;
		if( bool.TryParse(reader["noticeBabyBook"], out boolValue) ) {
			this.noticeBabyBook = boolValue;
		}
		boolValue = false;
		if( bool.TryParse(reader["noticeTome"], out boolValue) ) {
			this.noticeTome = boolValue;
		}
		boolValue = false;
		if( bool.TryParse(reader["noticeCollection"], out boolValue) ) {
			this.noticeCollection = boolValue;
		}
		
		// Levels no longer defined come back with a null level and are dropped. Levels missing
		// from the file keep the entries Pad created. The loop ends on the Levels end tag because
		// LevelProgress.ReadXml leaves the reader after each element it reads.
		if( reader.ReadToDescendant("Levels") && reader.ReadToDescendant("LevelProgress") ) {
			XmlSerializer lpserializer = new XmlSerializer(typeof(LevelProgress));

			while( reader.NodeType != XmlNodeType.EndElement ) {
				LevelProgress progress = lpserializer.Deserialize(reader) as LevelProgress;
				if( progress.level != null ) {
					this.levels[progress.level.name] = progress;
				}
			}
		}

		if( reader.ReadToNextSibling("Hearts") ) {
			this.hearts.Clear();

			if( reader.ReadToDescendant("Heart") ) {
				do {
					string name = reader.GetAttribute("name");
					// Going through CollectHeart applies the same rule to loaded data, so empty
					// names are skipped.
					CollectHeart( name );
				}
				while( reader.ReadToNextSibling("Heart") );
			}
		}
		
		if( reader.ReadToNextSibling("OrbBoxes") ) {
			this.orbBoxes.Clear();

			if( reader.ReadToDescendant("OrbBox") ) {
				do {
					string name = reader["name"];
					CollectOrbBox( name );
				}
				while( reader.ReadToNextSibling("OrbBox") );
			}
		}
		
		// pedestals
		if( reader.ReadToNextSibling("Pedestals") ) {
			this.pedestals.Clear();

			if( reader.ReadToDescendant("Pedestal") ) {
				do {
					// menuNotice is false so loading does not raise noticeCutscenes.
					FindPedestal( (PedestalSlideshow.SetSlides)Enum.Parse(typeof(PedestalSlideshow.SetSlides), reader["slides"]), false );
				}
				while( reader.ReadToNextSibling("Pedestal") );
			}
		}

		// purchases
		if( reader.ReadToNextSibling("Purchases") ) {
			this.purchases.Clear();

			if( reader.ReadToDescendant("Purchase") ) {
				do {
					// A missing or unparsable active attribute stores the purchase as inactive. An
					// active entry goes through SetPurchaseActive via AddPurchase, so the group
					// rule is applied while loading.
					bool active = false;
					bool.TryParse( reader["active"], out active );
					AddPurchase( reader["name"], active );
				}
				while( reader.ReadToNextSibling("Purchase") );
			}
		}

		// Collection
		if( reader.ReadToNextSibling("Collection") ) {
			this.collection.Clear();

			if( reader.ReadToDescendant("Item") ) {
				do {
					AddCollectedItem( reader["name"], false );
				}
				while( reader.ReadToNextSibling("Item") );
			}
		}

		// Tome
		if( reader.ReadToNextSibling("Tome") ) {
			this.tome.Clear();

			if( reader.ReadToDescendant("Page") ) {
				do {
					// PurchaseTomePage lowercases the name again, so pages saved in any case
					// match.
					PurchaseTomePage( reader["name"], false );
				}
				while( reader.ReadToNextSibling("Page") );
			}
		}

		// Abilities
		if( reader.ReadToNextSibling("Abilities") ) {
			this.abilities.Clear();

			if( reader.ReadToDescendant("Ability") ) {
				do {
					// Parsing is case-sensitive, and a name that is not a CollectibleAbility
					// throws.
					Learn(
						(CollectibleAbility)Enum.Parse(typeof(CollectibleAbility), reader["name"])
					);
				}
				while( reader.ReadToNextSibling("Ability") );
			}
		}

		// BabyBook
		if( reader.ReadToNextSibling("BabyBook") ) {
			this.babyBookUnlocks.Clear();

			if( reader.ReadToDescendant("Baby") ) {
				do {
					AddBabyBookUnlock( reader["name"], false );
				}
				while( reader.ReadToNextSibling("Baby") );
			}
		}
	}
	
	public object Clone()
	{
		// The counters and flags are copied by MemberwiseClone, and Init then gives the clone new
		// collections to fill.
		GameProgress clone = (GameProgress)this.MemberwiseClone();

		clone.Init();


		foreach( var item in this.levels.Values ) {
			// Each LevelProgress is cloned so that later changes to one level's detail do not
			// reach the other object.
			clone.levels.Add( item.level.name, (LevelProgress)item.Clone() );
		}
		
		foreach( var item in this.hearts ) {
			clone.hearts.Add( item );
		}
		
		foreach( var item in this.orbBoxes ) {
			clone.orbBoxes.Add( item );
		}

		
		foreach( var item in this.pedestals ) {
			clone.pedestals.Add( item );
		}

		foreach( var item in this.purchases ) {
			clone.purchases.Add( item.Key, item.Value );
		}

		foreach( var item in this.collection ) {
			clone.collection.Add( item );
		}

		foreach( var item in this.tome ) {
			clone.tome.Add( item );
		}

		foreach( var item in this.abilities ) {
			clone.abilities.Add( item );
		}

		foreach( var item in this.babyBookUnlocks ) {
			clone.babyBookUnlocks.Add( item );
		}
		return clone;
	}
	
}
