/*
 * Loads the buildingModel table from its JSON file on construction and returns an entry's
 * fileGroup string, or an empty string for an unknown key.
 */
using UnityEngine;
using System.Collections;

public class BuildingModelsTableAccessor : TableAccessorCore {
    
    private const string tableFilename_g = "buildingModel.json";
    
    public BuildingModelsTableAccessor() {
        setup();
    }
    
    public void setup() {
        reset(tableFilename_g, "buildingModel");
    }
    
    public string getFileGroup(string key) {
        Hashtable entry = get(key);
        if (entry==null) return string.Empty;
        return (string)entry["fileGroup"];
    }
}
