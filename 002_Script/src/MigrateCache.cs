/*
 * Caches migration plan and country data from a server hash behind read-only properties.
 * setUpMigrateData must run first; until then every property holds its default value. It reads the
 * plan string and the countries hash, then the player's country id and rank from the selfCountry
 * hash.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// 国家破産移行計画・移行計画に利用する国家情報等のキャッシュ
/// </summary>
public class MigrateCache
{
    private const string planKey_g = "migratePlan";
    private const string countriesKey_g = "countries"; 
    private const string selfCountryKey_g = "selfCountry";


    private string migratePlan_ ;
    private Hashtable countryHash_ ;
    private int myCountryRank_ ;
    private string myCountryId_ ;


    public string MigratePlan
    {
        get
        {
            return migratePlan_ ;
        }
    }

    public Hashtable CountryHash
    {
        get
        {
            return countryHash_ ;
        }
    }

    public int MyCountryRank
    {
        get
        {
            return myCountryRank_ ;
        }
    }

    public string MyCountryId
    {
        get
        {
            return myCountryId_ ;
        }
    }

    public void setUpMigrateData( Hashtable dataTable )
    {
        HashAccessor haccess = new HashAccessor( dataTable ) ;

        migratePlan_ = haccess.getString( planKey_g ) ;
        countryHash_ = haccess.getHash( countriesKey_g ) ;
        
        Hashtable selfCountryHash = haccess.getHash( selfCountryKey_g ) ;
        myCountryId_ = selfCountryHash[ "country" ].ToString() ;
        // The rank is unboxed as a double and then truncated, so 3.0 gives 3; a rank boxed as any
        // other type makes the cast throw.
        myCountryRank_ = (int)((double)selfCountryHash[ "rank" ]) ;
    }
}
