using UnityEngine;

public class BattleChainNumberCentering : MonoBehaviour {
    
    public GameObject chainText;
    public BattleFixedString fixedString;

    public float offset = 0.0f;
    

    void Awake()
    {
        float baseX0 = chainText.transform.localPosition.x;
        float baseX1 = fixedString.gameObject.transform.localPosition.x;
        fixedString.registObserver((text, digitNum) =>
        {
            // Shifts both texts by offset times the share of unused digits, e.g. with 1 of 3
            // digits used the shift is offset*2/3.
            int missingLength = Mathf.Max(0, digitNum - text.Length);
            float gainRate = (float)missingLength / (float)digitNum;
            Vector3 pos0 = chainText.transform.localPosition;
            pos0.x = baseX0 + offset * gainRate;
            // The shift is applied to the original x on each notification, so repeated calls do not accumulate.
            chainText.transform.localPosition = pos0;

            Vector3 pos1 = fixedString.gameObject.transform.localPosition;
            pos1.x = baseX1 + offset * gainRate;
            fixedString.gameObject.transform.localPosition = pos1;
        });
    }

    // Use this for initialization
    void Start()
    {	
	
    }
	
    // Update is called once per frame
    void Update()
    {
	
    }
}
