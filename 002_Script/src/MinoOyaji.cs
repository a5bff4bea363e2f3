/*
 * Animates an object that drops in from above and bounces to rest, then bobs in place until term
 * sends it off upward. Update calls whichever step executeProc_ holds: init plays a sound and
 * hands over to start, start runs one fall and two bounces, wait pauses, move bobs with no end,
 * and end lifts and destroys the object. calc sets the position from basePos_, ang_.y and dist_,
 * and parsePos floors x and y to whole units.
 */
using UnityEngine;

public class MinoOyaji : MonoBehaviour
{
    private const float fallvspeed_ =  400.0f;
    private const float fallhspeed_ =    0.0f;
    private const float vspeed_     =  200.0f;
    private const float hspeed_     =    0.0f;
    private const float starty_     =    0.0f;

    private delegate void ExecuteProc();

    float power_ = 1.0f;

    const float basex_g = 0;
    const float basey_g = 0;

    private float       frame_;
    private Vector3     basePos_;
    private float       dist_;
    private float       speed_;
    private Vector2     ang_    = new Vector2( 0.0f, 0.0f );
    private float       rotate_;
    private ExecuteProc executeProc_;
    private int         actionCnt_;
    private Vector3     bkupPos_;
    private bool        isZ_;

    private Transform   parentWindow_;

    public Transform ParentWindow
    {
        set
        {
            parentWindow_ = value;
        }
    }

    private Vector3 getBkupPos()
    {
        return bkupPos_;
    }

    /// <summary>
    /// Floors toward negative infinity, so 10.7 becomes 10 and -0.3 becomes -1; bkupPos_ keeps the
    /// unfloored value.
    /// </summary>
    private Vector3 parsePos( Vector3 pos )
    {
        bkupPos_ = pos;
        int x = Mathf.FloorToInt( pos.x );
        int y = Mathf.FloorToInt( pos.y );
        pos.x = x;
        pos.y = y;
        return pos;
    }

	void Start()
    {
        // Sin(90°) × 1024 adds 1024 to y, so the object starts 1024 units above its placed
        // position.
        basePos_     = transform.localPosition;

        ang_.y       =      90.0f;
        dist_        =    1024.0f;
        speed_       =     vspeed_;
        actionCnt_   =           0;

        Vector3     pos = this.transform.localPosition;
        pos.y    += Mathf.Sin( ang_.y * Mathf.Deg2Rad ) * dist_;
        transform.localPosition = pos;
        this.executeProc_   = new ExecuteProc( init );
	}
	
	void Update()
    {
        if( this.executeProc_ != null )
        {
            this.executeProc_();
        }

        // Copies the parent window's z once, after ParentWindow is set; term clears the parent, so
        // no copy happens after it.
        if( parentWindow_ != null && isZ_ == false )
        {
            Vector3     p = transform.localPosition;
            p.z = parentWindow_.localPosition.z;
            transform.localPosition = parsePos( p );
            isZ_ = true;
        }
    }

    private void calc()
    {
        Vector3     pos = new Vector3( basePos_.x, basePos_.y, basePos_.z );
        // The height above basePos_ follows Sin(ang_.y) scaled by dist_, so each phase drops and
        // bounces the object.
        pos.y    += Mathf.Sin( ang_.y * Mathf.Deg2Rad ) * dist_;
        float     r   =  Mathf.Sin( ang_.x * Mathf.Deg2Rad ) * 1.0f;
        Vector3 rtnPos = new Vector3( 0, 0, r );

        transform.localPosition = parsePos( pos );
    }

    private void init()
    {
        executeProc_ = new ExecuteProc( start );
        ServiceLocator< SoundPlayer>.Instance.sePlay( "se018" );
    }

    private bool startExec()
    {
        ang_.y   += Time.deltaTime * speed_;
        ang_.x   += Time.deltaTime * rotate_;
        calc();

        // The fall runs from 90° to 180°, about 0.45 s at 200°/s; each bounce runs from 0° to
        // 180°, taking 0.45 s at 400°/s for 64 units and about 0.23 s at 800°/s for 16 units.
        if( ang_.y >= 180.0f )
        {
            return true;
        }

        return false;
    }
    private void start()
    {
        if( startExec() == true )
        {
            actionCnt_ ++;
            switch( actionCnt_ )
            {
                case 1:
                    dist_      =    64.0f;
                    speed_     = fallvspeed_;
                    rotate_    =    0.0f;
                    ang_.y     =    0.0f;
                    break;
                case 2:
                    dist_      =    16.0f;
                    speed_     =  800.0f;
                    rotate_    =    0.0f;
                    ang_.y     =    0.0f;
                    break;
                // The third arrival sets a 4-unit amplitude for wait and move; ang_.y is not reset
                // until wait ends.
                case 3:
                    dist_      =     4.0f;
                    executeProc_ = new ExecuteProc( wait );
                    actionCnt_ = 0;
                    frame_     = 0.0f;
                    break;
            }
        }
     }

    private void wait()
    {
        ang_.x     += Time.deltaTime * 0.0f;
        calc();

        frame_  += Time.deltaTime;
        // After 0.1 s the bob starts from 0°; move advances 200°/s, so the object swings ±4 units
        // with a 1.8 s period.
        if( frame_ >= 0.1f )
        {
            ang_.y       =     0.0f;
            this.executeProc_   = new ExecuteProc( move );
        }
    }

    private void move()
    {
        ang_.y   += Time.deltaTime * vspeed_;
        ang_.x   += Time.deltaTime * 0.0f;
        calc();
    }

    private void end()
    {
        Vector3     pos = this.transform.localPosition;

		// Rises 48 units per frame, not scaled by deltaTime, and is destroyed once y passes 500.
		pos.y += 48.0f;
    	transform.localPosition = pos;

        if( pos.y > 500.0f )
        {
            Destroy( gameObject );
            this.executeProc_   = null;
        }
    }

    public void term()
    {
        this.executeProc_   = new ExecuteProc( end );
        parentWindow_       = null;
    }
}
