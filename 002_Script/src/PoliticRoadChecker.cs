/*
 * Holds back the base class's per-frame update until the user's ground texture is loaded and
 * applied. Boot retries each frame until user info exists and the texture loads. Init hands the
 * texture to gridMesh_ once. Main then forwards to base.Update, and reset sends it back to boot so
 * the texture is loaded again.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoliticRoadChecker : PoliticConnectBase
{
	private Phase phase_ = Phase.boot;
	private static Dictionary<EthnicType, string> textureList_;
	private Texture texture_;

	enum Phase
	{
		none,
		boot,
		init,
		main,
	}

	/// <summary>
	/// Maps each ethnic type to the resource path of its ground texture. Indexing at boot throws
	/// for any type outside these three keys.
	/// </summary>
	static PoliticRoadChecker()
	{
		var dic = new Dictionary<EthnicType, string>();
		dic.Add(EthnicType.Human, "ground_pattern");
		dic.Add(EthnicType.Oni, "ground_pattern_oni");
		dic.Add(EthnicType.Evil, "ground_pattern_genma");
		textureList_ = dic;
	}

	public override void Update()
	{
		switch (this.phase_)
		{
			case Phase.none:
				break;
			case Phase.boot:
				PoliticUserInfo ui = PoliticMap.Instance.UserInfo;
				if (null == ui || null == ui.Entry)
				{
					break;
				}
				string path = textureList_[ui.Entry.ethnic_];
				this.texture_ = SceneResources.load<Texture2D>(path);
				if (null != this.texture_)
				{
					this.phase_ = Phase.init;
				}
				break;
			case Phase.init:
				this.gridMesh_.setTexture(this.texture_);
				this.phase_ = Phase.main;
				break;
			case Phase.main:
				base.Update();
				break;
			default:
				break;
		}
	}

	public void reset()
	{
		this.phase_ = Phase.boot;
	}
}
