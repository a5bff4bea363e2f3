/*
 * Chooses the information page address for the current environment and login portal. The static
 * _env field selects the case. Both debug viewer environments return fixed addresses. Every other
 * value looks up a two-level table, indexed first by the portal number from LoginGamePortal and
 * then by the environment's enum value. A remote environment whose content is not yet open goes to
 * a separate fixed page instead.
 */
using UnityEngine;


public static class FennefenUrl
{
    public enum urlEnv
    {
        _WWWEnv,            // remote
        _StagingEnv,        // staging
        _DebugEnv,          // debug
        _Debug_Viewer,      // debug viewer
        _Debug_MagicGate,   // magicgate
    };

    private static string[] urlTableCog = 
    {
        "http://members-a.portal.example/sp/information_sindex/index.php",
        "http://stage-members-a.portal-test.example/sp/information_sindex/index.php",
        "http://debug-members-a.portal-test.example/sp/information_sindex/index.php",
    };
	
	private static string[] urlTablePrivilix = 
    {
        "http://members-b.portal.example/sp/information_sindex/index.php",
        "http://stage-members-b.portal-test.example/sp/information_sindex/index.php",
        "http://debug-members-b.portal-test.example/sp/information_sindex/index.php",
    };
    private static readonly string	urlTableRequesting = "http://members-a.portal.example/sp/information_sindex/index02.html";

    /// <summary>
    /// Rows follow portal numbers 0 and 1. Columns follow the enum values 0 to 2, so _StagingEnv
    /// (value 1) picks the second entry of a row.
    /// </summary>
    private static string[][] urlTable = { urlTableCog, urlTablePrivilix };

    public static urlEnv _env = urlEnv._WWWEnv;

    public static string getInfoUrl()
    {
        switch (_env)
        {
            case urlEnv._Debug_Viewer:   return "http://debug-members.portal-test.example/contents/stest/";
            case urlEnv._Debug_MagicGate: return "./info.html";

            default:
                {
                    int portalIdx = LoginGamePortal.getPortalNum();
                    // An unset portal (-1) falls back to the first row.
                    if (portalIdx == -1)
                        portalIdx = 0;
                    if (ServiceLocator<Configs>.Instance.IsOpenContent == false && _env == urlEnv._WWWEnv)
                        return urlTableRequesting;
                    return urlTable[portalIdx][(int)_env];
                }
        }
    }
}
