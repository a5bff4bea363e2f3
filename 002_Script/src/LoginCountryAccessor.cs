/*
 * Reads per-country icon offsets from the login_country JSON table, which is loaded on
 * construction.
 */
using UnityEngine;
using System.Collections;

public class LoginCountryAccessor : TableAccessorCore {
	private const string tableFilename_g = "login_country.json";
	
	public LoginCountryAccessor(){
		setup();
	}
	
	//setup
	public void setup(){
		reset(tableFilename_g, "login_country");
	}
	
	public float getIconOffsetX(string key){
		Hashtable data = get(key);
		// A key without a row yields offset 0 rather than failing.
		if( data == null ){
			return 0;
		}
		return float.Parse(data["iconoffset_x"].ToString());
	}
	
	public float getIconOffsetY(string key){
		Hashtable data = get(key);
		if( data == null ){
			return 0;
		}
		return float.Parse(data["iconoffset_y"].ToString());
	}
}
