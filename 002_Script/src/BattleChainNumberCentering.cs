using UnityEngine;

public class BattleChainNumberCentering : MonoBehaviour {
    
    public GameObject chainText;
    public BattleFixedString fixedString;

    public float offset = 0.0f;
    

    void Awake()
    {
        float chainTextBaseX = chainText.transform.localPosition.x;
        float fixedStringBaseX = fixedString.gameObject.transform.localPosition.x;
        fixedString.registObserver((text, digitNum) =>
        {
            // Shifts both texts by offset times the share of unused digits, e.g. with 1 of 3
            // digits used the shift is offset*2/3.
            int missingLength = Mathf.Max(0, digitNum - text.Length);
            float gainRate = (float)missingLength / (float)digitNum;
            Vector3 chainTextPos = chainText.transform.localPosition;
            chainTextPos.x = chainTextBaseX + offset * gainRate;
            // The shift is applied to the original x on each notification, so repeated calls do not accumulate.
            chainText.transform.localPosition = chainTextPos;

            Vector3 fixedStringPos = fixedString.gameObject.transform.localPosition;
            fixedStringPos.x = fixedStringBaseX + offset * gainRate;
            fixedString.gameObject.transform.localPosition = fixedStringPos;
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
