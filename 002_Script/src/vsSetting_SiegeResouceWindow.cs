/*
 * Window for choosing how much food, wood and iron to commit to a siege. setup raises the global
 * UI camera above the window camera and saves the old depth. It then sets up the three resource
 * pickers so that every amount change calls changePower. changePower adds up their attack power
 * and enables the decide button only when the total is above zero. decide passes the raw amounts
 * to the callback given through setDecideCallback before the window closes. Tapping the mask
 * closes the window without the callback. Both paths go through CloseWindow, which restores the
 * saved camera depth.
 */
using UnityEngine;

using System.Collections.Generic;

public class vsSetting_SiegeResouceWindow : WindowBase {
	
	public SpriteText changePower_;
	public UIButton decideButton_;
	public vsSetting_SiegeResource foodResource_;
	public vsSetting_SiegeResource woodResource_;
	public vsSetting_SiegeResource ironResource_;

	private int power_;
	/// <summary>
	/// Write-only property: 0 shows the zero-resource message, and any other value is formatted
	/// into the attack message.
	/// </summary>
	private int Power{
		set{
			power_ = value;
			if(power_ == 0){

				changePower_.Text = Singleton<MessageTableAccessor>.Instance.getMessage("VS_MSG_SIEGE_RESOURCEZERO");
			}else{
				changePower_.Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("VS_MSG_SIEGE_ATTACKRESOURCE"),power_);
			}

		}
	}

	List<vsSetting_SiegeResource> changeResources_;

	public delegate void Callback_Decide(int foodAmount, int woodAmount, int ironAmount);

	private Callback_Decide callback_;

	private float saveGlobalCameraDepth_;

	public override bool setup(WindowController.WindowParameter parameter){
        // Puts the global UI camera one depth unit above the window camera and keeps the previous
        // depth for CloseWindow to restore.
        saveGlobalCameraDepth_ = GlobalCamera.setUICameraDepth("/ServiceLocatorRoot/GlobalCamera", GameObject.Find("/ServiceLocatorRoot/WinCamera").GetComponent<Camera>().depth + 1f);
		Power = 0;
		decideButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);

		changeResources_ = new List<vsSetting_SiegeResource>();

		// Each picker calls back into changePower, so the total and the decide button update after
		// every step.
		foodResource_.setUp(UserStatus.resourcesFoodKeyName_g,()=>{changePower();});
		woodResource_.setUp(UserStatus.resourcesWoodKeyName_g,()=>{changePower();});
		ironResource_.setUp(UserStatus.resourcesIronKeyName_g,()=>{changePower();});


		setMaskCollisionCallback(() => {
			ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
			CloseWindow();
		});

		return base.setup(parameter);
	}

	private void changePower(){
		int myPower = 0;
		myPower += foodResource_.AttackPower;
		myPower += woodResource_.AttackPower;
		myPower += ironResource_.AttackPower;

		Power = myPower;
		if(power_ > 0){
			decideButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}else{
			decideButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}

	public void decide(){
		// Disabled at once so a second tap cannot invoke the callback twice while the window
		// closes.
		decideButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);

		if(callback_ != null){
			// Passes resource amounts, not the attack power shown in the window.
			callback_(foodResource_.Amount,woodResource_.Amount,ironResource_.Amount);
		}

		ServiceLocator<SoundPlayer>.Instance.sePlay("se277");
		CloseWindow();
    }

    private void CloseWindow()
    {
        GlobalCamera.setUICameraDepth("/ServiceLocatorRoot/GlobalCamera", saveGlobalCameraDepth_);
        // The result is ok on both the decide path and the mask-tap path.
        result_.id = WindowController.WindowResultId.ok;
        StartCoroutine("close", 0f);
    }

	public void setDecideCallback(Callback_Decide callback){
		callback_ = callback;
	}

}
