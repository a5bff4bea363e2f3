/*
 * Loads the bust-up image of a country's first quest character onto this object. setup maps the
 * character's card to a parameter id, builds the asset and image names at grade 4, and attaches an
 * AsyncLoadSprite; IsSetup turns true only once its load callback runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class siegeBriefPlateBustUp : MonoBehaviour
{
	//	3_2にすると顔の位置がシリアルコード表と違って下に下がって表示されてかっこわるい(メイン子など)
	private const int bushoGrade_ = 4;
	private bool isSetup_;

	public bool IsSetup {
		get {
			return isSetup_;
		}
	}

	// Use this for initialization
	void Start()
	{
	}

	void Update()
	{
	}

	public void setup(string countryId_)
	{
		if (null == countryId_) {
			return;
		}

		// Cleared before the lookup, so a failed lookup leaves IsSetup false; a null countryId_
		// returns before this point and keeps the earlier value.
		isSetup_ = false;
		BeginningEquipmentAccessor bea = Singleton<BeginningEquipmentAccessor>.Instance;
		List<string> questCharacters = bea.getQuestCharacters(countryId_);
		if (null == questCharacters || 0 == questCharacters.Count) {
			Debug.LogError("errro: not found countryId: " + countryId_);
			return;
		}

		string cardId = questCharacters[0];
		string bushoId = Singleton<ItemsTableAccessor>.Instance.getParameterId(cardId);

		CharacterTableAccessor characterTable = Singleton<CharacterTableAccessor>.Instance;
		string packName = characterTable.getAssetName(bushoId, bushoGrade_);
		string imageName = characterTable.getImageName(bushoId, bushoGrade_, "_3_01");

		AsyncLoadSprite asyncLoad = gameObject.AddComponent<AsyncLoadSprite>();
		asyncLoad.load(packName, imageName, delegate() {
			isSetup_ = true;

			SimpleSprite sprite = asyncLoad.GetComponent<SimpleSprite>();
			Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;
			Vector2 posS, posC, textureSize;
			// The sprite is sized 1024 by 896, halved to 512 by 448 on the Low layout, with
			// texture coordinates starting at (0, 1024).
			posC = new Vector2(0.0f, 1024.0f) ;
			textureSize = new Vector2(1024.0f, 896.0f) ;
			switch (layout) {
				case Configs.LayoutType.Low:	posS = new Vector2(512.0f, 448.0f) ; break;
				default:						posS = new Vector2(1024.0f, 896.0f) ; break;
			}
			sprite.Setup(posS.x, posS.y, posC, textureSize);
		});

		// Runs right after the load starts, before its callback, and sets the expected texture
		// size to 1024 square if the sprite already exists.
		SimpleSprite creSprite = asyncLoad.gameObject.GetComponent<SimpleSprite>();
		if (null != creSprite) {
			creSprite.supposedTextureSize.x = 1024.0f;
			creSprite.supposedTextureSize.y = 1024.0f;
		}
	}
}
