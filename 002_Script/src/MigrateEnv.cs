/*
 * Holds the state of one migration. setup copies the plan, the player's country and rank from
 * MigrateCache, and keeps only migratable countries with their ranks; isAllow and the picker
 * scripts use that table to filter choices. It also records the chosen country and its attribute,
 * computes the currency before and after the plan's cost, and fetches the player's character
 * texture once and caches it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class MigrateEnv : MonoBehaviour
{
	public class CountryData {
		public CountryData() {}
		public CountryData( int rank ) {
			this.rank = rank;
		}
		public int rank;
	}
	/// <summary>
	/// Filled only by setup; a country id is here exactly when its cache entry was migratable.
	/// </summary>
	private Dictionary< string, CountryData > countryDataDict = new Dictionary<string, CountryData>();

	/// <summary>
	/// Read by getBushoAttributeBGTexture; stays "oni" until a country is decided.
	/// </summary>
	private string attribTypeStr = "oni";
	private Texture2D myBushoTexture;
	private string migratePlan = string.Empty;
	private string myCountryId = string.Empty;
	private string selectCountryId = string.Empty;
	private int myCountryRank;

	private int userPreKoban;
	private int userAfterKoban;
	
	public void setup() {
		MigrateCache migrateCache = Singleton<MigrateCache>.Instance;

		this.migratePlan = migrateCache.MigratePlan;
		this.myCountryId = migrateCache.MyCountryId;
		this.myCountryRank = migrateCache.MyCountryRank;

		// Calling setup twice would make Add throw on the repeated ids.
		foreach( string countryId in migrateCache.CountryHash.Keys ) {
			Hashtable countryDataHash = HashAccessFuncs.getHash(migrateCache.CountryHash, countryId);
			bool migratable = HashAccessFuncs.getBool(countryDataHash, "migratable");
			if( migratable ) {
				int rank = HashAccessFuncs.getInt( countryDataHash, "rank" );
				countryDataDict.Add( countryId, new CountryData( rank ));
			}
		}
		userPreKoban = Singleton<UserStatus>.Instance.getResourceValue( UserStatus.resourcesCreditKeyName_g );

		int credit = Singleton<MigrateTableAccessor>.Instance.getCredit( migratePlan );
		// A credit of -1 from the table replaces the plan id with migrate_0001.
		if( credit == -1 ) {
			this.migratePlan = "migrate_0001";
		}
		// For example, 100 before with a credit of 30 leaves 70.
		userAfterKoban = userPreKoban - credit;
	}
	
	private void Start()
	{
	}

	private void Update ()
	{
	}

	public Dictionary< string, CountryData > getCountryDataDict() {
		return countryDataDict;
	}

	/// <summary>
	/// Returns false for every id until setup has run.
	/// </summary>
	public bool isAllow( string countryId ) {
		if( countryDataDict.ContainsKey( countryId ) ) {
			return true;
		}
		return false;
	}
	
	public string getPlanId() {
		return migratePlan;
	}
	
	public int getUserPreKoban() {
		return userPreKoban;
	}
	
	public int getUserAfterKoban() {
		return userAfterKoban;
	}
	
	public string getMyCountryName() {
		CountrySettingAccessor accessor = Singleton<CountrySettingAccessor>.Instance;
		return accessor.getShortCountryNameMessage( myCountryId );
	}
	
	public string getSelectCountryName() {
		CountrySettingAccessor accessor = Singleton<CountrySettingAccessor>.Instance;
		return accessor.getShortCountryNameMessage( selectCountryId );
	}
	
	public string getSelectCountryId() {
		return selectCountryId;
	}
	
	public void setSelectCountry( string id ) {
		selectCountryId = id;
	}
	
	public int getMyCountryRank() {
		return myCountryRank;
	}
	
	public delegate void TexCallback(Texture2D tex);
	/// <summary>
	/// Returns the cached texture at once; otherwise queues a reliable web request for the player's
	/// avatar and later passes texCallback the loaded texture, or null when the response is not a
	/// table or lacks the player.
	/// </summary>
	public void getMyBushoTexture(TexCallback texCallback)
	{
		if( myBushoTexture != null )
		{
			texCallback(myBushoTexture);
			return;
		}

		ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
			string playerId = Singleton<UserStatus>.Instance.Entry.PlayerId;
			ArrayList ids = new ArrayList();
			ids.Add( playerId );
			WebApiClient client = (WebApiClient)sender;
			client.getAvatarCharacters( ids, delegate( object res ) {
				Hashtable hash = res as Hashtable;
				if( hash == null ) {
					texCallback( null );
					return;
				}
				if( hash.ContainsKey(playerId) ) {
					Hashtable avatarCharacter = HashAccessFuncs.getHash( hash, playerId );
					if( avatarCharacter.Count > 0 ) {
						string baseId = (string)avatarCharacter["baseId"];
						// The grade arrives boxed as a double in the decoded response, so it is
						// unboxed as double before the int cast.
						int grade = (int)(double)avatarCharacter["grade"];
						CharacterTableAccessor charTable = Singleton<CharacterTableAccessor>.Instance;
						string assetName = charTable.getAssetName( baseId, grade );
						string imageName = charTable.getImageName( baseId, grade, "_3_01" );
						ServiceLocator<AsyncAssetLoader>.Instance.load( assetName, imageName, string.Empty,
							(Texture2D texture) => {
								// Cached so later calls skip the request.
								myBushoTexture = texture;
								texCallback(myBushoTexture);
						});
					}
				} else {
					texCallback(null);
				}
			} );
		} );
	}

	public void setSelectCountryAttribute(string attribTypeStr){
		this.attribTypeStr = attribTypeStr;
	}
	
	/// <summary>
	/// Maps the decided attribute to its background texture; human, oni and evil each have one.
	/// </summary>
	public Texture getBushoAttributeBGTexture(){
		string fileString = string.Empty;
		switch(attribTypeStr){
		case "human" :
			fileString = "ui7_010_052_1";
			break;
		case "oni" :
			fileString = "ui7_010_053_1";
			break;
		case "evil" :
			fileString = "ui7_010_054_1";
			break;
		}
		
		return SceneResources.load<Texture>(fileString);
	}
}
