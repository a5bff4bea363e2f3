/*
 * Runs the inner information web page. Start opens the login portal in the inner-info flow and
 * shows the page, with callback as its handler, while Update clears portal errors each frame. When
 * the page reports a comma-separated result whose second field is decide, the portal and web frame
 * close, a cancel sound plays, the fader runs and the streaming scene changer loads politic.
 */
using UnityEngine;


public class innerInfo : MonoBehaviour
{
    // ////////////////
    //  Properties
    // ////////////////
    protected int mode;

    // ////////////////
    //  Method
    // ////////////////
    void Start()
    {
        mode = 0;

        LoginGamePortal.Open(LoginGamePortal.LoginFlow._InnerInfo);

        HTMLToppage.callHTML(HTMLToppage.Type.InnerInfo, callback, false);
    }


	void Update()
    {
        LoginUpdate();
    }

    protected void LoginUpdate()
    {
        if (LoginGamePortal.IsError())
        {
            LoginGamePortal.ResetError();
            HTMLToppage.ResetExecuting();

            if (mode > 0)
            {
                mode = 0;
            }
        }
    }
    
    
    private void callback(string rslt)
    {
        // The result needs at least two fields, and the second one holds the event name.
        string[] strings = rslt.Split(',');

        if (strings[1] == "decide")
        {
            LoginGamePortal.Close();

            ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickCancel_, 1.0f, false);
            ServiceLocator<WebPageControl>.Instance.closeFrame(string.Empty);
            ServiceLocator<StreamingSceneChanger>.Instance.reset();
            ServiceLocator<Fader>.Instance.play(1.0f, 0.0f);

            ServiceLocator<StreamingSceneChanger>.Instance.process("politic", 0.0f);
        }
    }

}
