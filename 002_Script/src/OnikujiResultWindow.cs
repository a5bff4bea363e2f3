/*
 * Shows lottery prizes in a paged grid window. setup reads the lot data, sets the grid size for
 * the screen layout and computes the page count, while keeping the close button, title and paging
 * controls hidden. Those controls appear only in toResult, which is reached through the skip
 * button and builds one page of cells. Each page change refills those same cells from prizeData_
 * at an offset of cells per page times the page number.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnikujiResultWindow : WindowBase
{
	#region Constant
	private const string prizePrefabName_ = "prizeObject";
	//一ページの配置数(Low画面用)
	private const int PageHorizontalNumLow_ = 1;
	private const int PageVerticalNumLow_ = 3;

	//一ページの配置数(Mid/High画面用)
	private const int PageHorizontalNumMid_ = 2;
	private const int PageVerticalNumMid_ = 4;


	private const float horizontalSize_ = 405f;
	private const float verticalSize_ = 126f;
	#endregion


	public GameObject prizeRootObject_;
	public UIButton closeButton_;
	public UIButton skipButton_;
	public GameObject titleObj_;

	public GameObject pageButtons_;
	public UIButton prevPageButton_;
	public UIButton nextPageButton_;
	public UIButton headPageButton_;
	public UIButton tailPageButton_;
	public SpriteText pageText_;

	int pageNumber_;
	int maxPage_;
	int pageHorizontalNum_;
	int pageVerticalNum_;
	
	List<OnikujiResultPrizeObj> prizeObjs_;
	onikujiWork.LotData lotData_;
	List<onikujiWork.PrizeData> prizeData_;

	void Start()
	{
		UnityEngine.Camera cam = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
		// The skip button layout is placed using the window camera.
		EZScreenPlacement layoutButton = transform.FindChild("skipButtonLayout").GetComponent<EZScreenPlacement>();
		layoutButton.SetCamera(cam);
	}

	void SetupSp()
	{
		//nonLayour管理のcloseボタンの設定
		{
			GameObject button = GlobalButton.CreateNonLayoutCloseButton(transform, this, "closeWindow");
			closeButton_ = GlobalButton.GetButton(button);
			closeButton_.transform.parent = transform.FindChild("skipButtonLayout");

			// Sets the close button position and the grid size for the layout; setup relies on
			// this running before it computes the page count.
			if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
			{
				closeButton_.transform.localPosition = new Vector3(-44, -50, 0);
				pageHorizontalNum_ = PageHorizontalNumLow_;
				pageVerticalNum_ = PageVerticalNumLow_;
			}
			else
			{
				closeButton_.transform.localPosition = new Vector3(-73, -48, 0);
				pageHorizontalNum_ = PageHorizontalNumMid_;
				pageVerticalNum_ = PageVerticalNumMid_;
			}

		}
	}

	public override bool setup(WindowController.WindowParameter parameter)
	{
		prizeObjs_ = new List<OnikujiResultPrizeObj>();
		lotData_ = (onikujiWork.LotData)parameter.hash["prizes"];
		prizeData_ = lotData_.prizeList; 
		SetupSp();
		// Page count rounded up; with 8 per page, 17 prizes gives 17/8 + 1 = 3 and 16 prizes gives
		// 3 - 1 = 2, while 0 prizes gives 0.
		maxPage_ = (prizeData_.Count) / (pageHorizontalNum_ * pageVerticalNum_) + 1;
		if(prizeData_.Count % (pageHorizontalNum_ * pageVerticalNum_) == 0) 
			maxPage_ -= 1;

		// The result controls stay hidden until toResult shows them.
		closeButton_.gameObject.SetActiveRecursively(false);
		pageButtons_.SetActiveRecursively(false);
		titleObj_.active = false;
		pageText_.gameObject.SetActiveRecursively(false);


		return base.setup(parameter);
	}

	public delegate void SkipFunc();
	public void setSkipFunc(SkipFunc func)
	{
		// The skip button runs the caller's function first and then switches to the result view.
		skipButton_.SetValueChangedDelegate(obj => {
			func();
			toResult();
		});
	}

	public void closeWindow()
	{
		StartCoroutine("close", 0.0f);
	}


	//通常リザルト画面への移行処理
	public void toResult()
	{
		GlobalCamera cam = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject;

		// マスク調整
		WindowMaskColor maskColor = cam.GetComponentInChildren<WindowMaskColor>();
		Color origin = maskColor.maskColor_;
		// The darker mask colour is in place while on() runs, and the original is put back
		// afterwards.
		maskColor.maskColor_ = new Color32(0, 0, 0, 230);
		maskColor.on();
		maskColor.maskColor_ = origin;
		cam.GetComponentInChildren<WindowMaskPanel>().hitOn();

		closeButton_.gameObject.SetActiveRecursively(true);
		skipButton_.gameObject.SetActiveRecursively(false);
		titleObj_.active = true;
		// Paging buttons appear only when there is more than one page.
		if(maxPage_ > 1)
			pageButtons_.SetActiveRecursively(true);
		pageText_.gameObject.SetActiveRecursively(true);

		// Cells are created once, then filled for the current page.
		createPrizeObj(prizeData_.Count);
		setPage();
	}

	/// <summary>
	/// 同じものをまとめるメソッド
	/// </summary>
	void belongTogetherPrizeData()
	{
		for(int j = 0; j < lotData_.prizeList.Count; j++)
		{
			onikujiWork.PrizeData prize = lotData_.prizeList[j];
			if(prize.charaIndex >= 0) prizeData_.Add(prize);
			else
			{
				int index = prizeData_.FindIndex(obj => obj.id == prize.id);
				if(index < 0) prizeData_.Add(prize);
				else
					prizeData_[index].amount += prize.amount;
			}
		}
	}

	void createPrizeObj(int Count)
	{
		GameObject prizePrefab = SceneResources.load<GameObject>(prizePrefabName_) as GameObject;
		for(int i = 0; i < pageVerticalNum_; i++)
		{
			for(int j = 0; j < pageHorizontalNum_; j++)
			{
				GameObject cell = GameObject.Instantiate(prizePrefab) as GameObject;
				cell.transform.parent = prizeRootObject_.transform;
				// Cells are placed row by row, 405 apart horizontally and 126 apart downward.
				cell.transform.localPosition = new Vector3(j * horizontalSize_, -i * verticalSize_, -1);
				prizeObjs_.Add(cell.GetComponent<OnikujiResultPrizeObj>());
				if(prizeObjs_.Count == Count) break;
			}
		}

	}

	void setPrizeObj(int pageNo)
	{
		int max = prizeObjs_.Count;

		for(int i = 0; i < max; i++)
		{
			// With 8 cells on page 2, cell i shows prize 16 + i; cells past the end of the data
			// are hidden.
			int prizeIndex = max* pageNo + i;
			if( prizeIndex < prizeData_.Count)
			{
				prizeObjs_[i].gameObject.SetActiveRecursively(true);
				onikujiWork.PrizeData prize = prizeData_[max* pageNo + i];
				// A negative charaIndex marks an item prize; otherwise it indexes
				// lotData_.charaList.
				if(prize.charaIndex < 0)
					prizeObjs_[i].setPrize(prize);
				else
					prizeObjs_[i].setPrize(lotData_.charaList[prize.charaIndex]);
			}
			else
			{
				prizeObjs_[i].gameObject.SetActiveRecursively(false);
			}
		}
	}
	//次のページへボタン
	public void nextPage()
	{
		// The counter moves before the range check, and setPage ignores a value equal to maxPage_.
		pageNumber_++;
		if(pageNumber_ < maxPage_)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			setPage();
		}
	}
	//前のページへボタン
	public void prevPage()
	{
		pageNumber_--;
		if(0 <= pageNumber_)
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			setPage();
		}
	}

	//初めのページへボタン
	public void headPage()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		pageNumber_ = 0;
		setPage();
	}
	//最後のページへボタン
	public void tailPage()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		pageNumber_ = maxPage_-1;
		setPage();
	}

	void setPage()
	{
		// Ignores out-of-range page numbers, so the cells keep their current contents.
		if(pageNumber_ == maxPage_ || pageNumber_ < 0) return;

		// Next and last are disabled on the final page, and previous and first on page 0.
		if(pageNumber_ == maxPage_-1)
		{
			nextPageButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			tailPageButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		else
		{
			nextPageButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			tailPageButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		if(pageNumber_ == 0)
		{
			prevPageButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			headPageButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		else
		{
			prevPageButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			headPageButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}

		// The page label is 1-based, for example 2/3 on the second of three pages.
		pageText_.Text = (pageNumber_ + 1).ToString() + "/" + maxPage_.ToString();

		setPrizeObj(pageNumber_);
	}
}
