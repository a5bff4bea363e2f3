/*
 * Drives the title login page. Start logs out, sets up the portal and waits for IdLink.Update to
 * call Start2, which fades in, shows the login page and prepares in-app purchase state. Page
 * events reach callback as comma-separated strings and only set mode. LoginUpdate runs every frame
 * and acts on mode: it waits for login and jumps to the info page, closes the portal and loads
 * afterLogin once se080 is idle, jumps to the ID link page, or goes to game. A portal error resets
 * page execution and returns a positive mode to 0.
 */
using UnityEngine;


public class toppage : MonoBehaviour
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
       

        // logout
        LoginGamePortal.Logout();

        // Setup
        LoginGamePortal.Setup();

        // The rest of startup runs in Start2, once IdLink reports back.
        IdLink.Update(Start2);
    }

    void Start2(object result)
    {
        ServiceLocator<Fader>.Instance.play(0.0f, 0.5f);

        StoreKit.OpenIndicator(true, "Now loading...");
        HTMLToppage.callHTML(HTMLToppage.Type.Login, callback, true);

        // IAP
        IAPController.Setup();

        StoreKit.ClearUserTransactionKey();

        IAPController.SetCloseIAPMenu(false);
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

        // Mode 0 and -1 do nothing here. Setting -1 after a jump or scene change keeps it from
        // repeating on later frames.
        switch (mode)
        {
            // login process
            case (1):
                if (LoginGamePortal.IsLogin() == true)
                {
                    HTMLToppage.JumpHTML(FennefenUrl.getInfoUrl());
                    mode = 0;
                }
                break;

            case (2):
                if (LoginGamePortal.IsLogin() == true)
                {
                    HTMLToppage.JumpHTML(FennefenUrl.getInfoUrl());
                    mode = 0;
                }
                break;

            // waiting end of honen 
            case (3):
                HTMLToppage.JumpHTML(FennefenUrl.getInfoUrl());
                // The jump happens once; -1 then leaves the switch idle.
                mode = -1;
                break;

            // Transition Title
            case (4):
                // Waits for both the login and the end of the se080 sound before leaving the page.
                if (LoginGamePortal.IsLogin() == true && LoginGamePortal.isSe080Busy() == false)
                {
                    LoginGamePortal.Close();

                    ServiceLocator<WebPageControl>.Instance.closeFrame(string.Empty);
                    ServiceLocator<SceneChanger>.Instance.process("afterLogin", 0.0f);
                    
                    mode = -1;
                }
                break;

            // Id引継ぎ管理サーバに問い合わせ通知
            case (5):
                // Polls each frame until IdLink._status reaches 1.
                if (IdLink._status == 1)
                {
                    HTMLToppage.JumpHTML("./idlink3.html");
                    mode = 0;
                }
                break;

            // Transition Gameplay 
            case (6):
                ServiceLocator<WebPageControl>.Instance.closeFrame(string.Empty);
                ServiceLocator<SceneChanger>.Instance.process("game", 0.0f);
                mode = -1;
                break;
        }
    }

    private void callback(string rslt)
    {
        // Field 1 names the event and field 2 carries its argument. For example, a result of
        // x,login,1 tries portal 1 and sets mode 1 on success.
        string[] strings = rslt.Split(',');

        if (strings[1] == "decide")
        {
            mode = 4;
        }
        else if (strings[1] == "login")
        {
            if (LoginGamePortal.Login((LoginGamePortal.Portal)int.Parse(strings[2])) == true)
            {
                mode = 1;
            }
        }
        else if (strings[1] == "guestLogin")
        {
            if (LoginGamePortal.Login((LoginGamePortal.Portal)int.Parse(strings[2])) == true)
            {
                mode = 2;
            }
        }
        else if (strings[1] == "postCreate")
        {
            int exists = int.Parse(strings[2]);

            // exists = 1 only advances to mode 3 in the _Debug_Viewer environment; otherwise mode
            // stays as it was.
            if (exists == 1)
            {
                if (FennefenUrl._env == FennefenUrl.urlEnv._Debug_Viewer)
                { 
                    mode = 3;
                }
            }
            else
            {
                mode = 0;
            }
        }
        else if (strings[1] == "IdLink")
        {
            if( LoginGamePortal.LinkPasocomId((LoginGamePortal.Portal)int.Parse(strings[2])) )
            {
                mode = 5;
            }
        }
    }
}
