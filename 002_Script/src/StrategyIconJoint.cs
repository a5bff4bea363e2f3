/*
 * Draws a road model between two building icons. setup parents this object to the first icon and
 * creates the model. updateJoint stretches the model along y to the distance between the icons,
 * turns it toward the second icon and colours it by who occupies both ends, and it can be called
 * again after the icons move.
 */
using UnityEngine;

public class StrategyIconJoint : MonoBehaviour
{
    private StrategyBuildingIcon link1_;
    private StrategyBuildingIcon link2_;
    private GameObject jointModel_;
    public Strategy strategy_;
    public float graphicalWidth_ = 0.75f;

    public void setup( StrategyBuildingIcon link1, StrategyBuildingIcon link2 )
    {
        // Destroying any previous model first lets setup be called again on the same joint without
        // leaving an old road behind.
        GameObject.Destroy( jointModel_ );

        // モデルを生成
        jointModel_ = GameObject.Instantiate (SceneResources.load<GameObject>("road")) as GameObject;

        transform.parent          = link1.transform;
        transform.localPosition   = Vector3.zero;
        jointModel_.transform.parent        = this.transform;
      // 上に出ないように。
      jointModel_.transform.localPosition = new Vector3(0, 0, 10);
        jointModel_.transform.localScale    = new Vector3(-graphicalWidth_,1f,-1f);

        link1_ = link1;
        link2_ = link2;
        updateJoint();
    }

    public void updateJoint()
    {
        float len = Vector3.Distance( link1_.gameObject.transform.position, link2_.gameObject.transform.position );
        jointModel_.transform.localScale = new Vector3(-graphicalWidth_,len,-1f);

        Vector3 pos = link2_.gameObject.transform.position - link1_.gameObject.transform.position;
        pos = pos.normalized;
            
        // 回転。
        Quaternion q = Quaternion.identity;
        // Rotates the model's up axis onto the direction to link2, then zeroes the yaw so only
        // pitch and roll remain.
        q.SetFromToRotation( Vector3.up, pos );
        Vector3 angle = q.eulerAngles;
        angle.y = 0;
        q.eulerAngles = angle;
        jointModel_.transform.localRotation = q;

        updateOccupied();
    }

    private void updateOccupied()
    {
        var param = link1_.Parameter;
        var occupy1 = (string)param[ "occupied" ];
        param = link2_.Parameter;
        var occupy2 = (string)param[ "occupied" ];
        // When both ends share "none", "a" or "b", the road takes that colour, and any other
        // shared value leaves the colour unchanged. Differing owners fall back to the "none"
        // colour.
        if (occupy1 == occupy2)
        {
            if (occupy1 == "none")
            {
                setColor(Strategy.occupiedColors_g[occupy1]);
            }
            else if (occupy1 == "a")
            {
                setColor(Strategy.occupiedColors_g[occupy1]);
            }
            else if (occupy1 == "b")
            {
                setColor(Strategy.occupiedColors_g[occupy2]);
            }
        }
        else
        {
            setColor( Strategy.occupiedColors_g[ "none" ]);
        }
    }

    private void setColor( UnityEngine.Color color )
    {
        MeshRenderer[] meshRenderer = this.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer render in meshRenderer)
        {
            render.material.color = color;
        }
    }
}
