/*
 * Shows one character's costume puzzle: which pieces are owned, the price of the missing ones, and
 * whether this costume is the one in use. ResetPopup rebuilds the whole view from Costume data for
 * nCharacterIDX. It runs on open, after a purchase and when paging between characters. Pieces
 * flagged as new are parked under objPuzzleFront, then revealed one by one by
 * GetPuzzleEffectRoutine, which moves each back under objPuzzleBack and may play the completion
 * stamp. While that routine runs, bGetPieceRoutine makes the buy, use, prev and next buttons
 * ignore clicks after their click sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sprites for one character's puzzle; sprPuzzle[i] is the picture for piece i.
/// </summary>
[System.Serializable]
public class PuzzlePackage
{
	public string szName;
    public Sprite[] sprPuzzle;
}

public class PopupCollection : SOLVITIX.Popup
{
    /// <summary>
    /// Indexed by nCharacterIDX, so it needs an entry for every index the popup can reach, each
    /// with at least as many sprites as that puzzle has pieces.
    /// </summary>
    public List<PuzzlePackage> listPuzzlePackage;

    /// <summary>
    /// One Image per puzzle piece, indexed like Costume.Puzzle.piece, so it must hold at least
    /// piece.Length entries.
    /// </summary>
    [SerializeField] Image[] imgPiece;

	[SerializeField] GameObject objButtonBuy;
	[SerializeField] GameObject objButtonUse;

	[SerializeField] GameObject objCheckOff;
	[SerializeField] GameObject objCheckOn;

	/// <summary>
	/// Parent for pieces already shown, while objPuzzleFront holds pieces still waiting for their
	/// reveal, so the front child count is the number left to animate.
	/// </summary>
	[SerializeField] GameObject objPuzzleBack;
	[SerializeField] GameObject objPuzzleFront;
	[SerializeField] GameObject imgStamp;

	[SerializeField] SOLVITIX.UITextFont textfontName;
	[SerializeField] SOLVITIX.UITextFont textfontSkillInfo;
	[SerializeField] Text textPrice;

	/// <summary>
	/// Character whose puzzle is displayed; ButtonPrev and ButtonNext keep it between 0 and 9.
	/// </summary>
	int nCharacterIDX = 0;

	/// <summary>
	/// The pop-in has two phases: fPieceScale1 to fPieceScale2 over fPieceSpeed1, then fPieceScale2
	/// to fPieceScale3 over fPieceSpeed2, that is 2.0 down to 0.9 in 0.2 s, then up to 1.0 in 0.1
	/// s.
	/// </summary>
	float fPieceSpeed1 = 0.2f;
	float fPieceSpeed2 = 0.1f;

	float fPieceScale1 = 2.0f;
	float fPieceScale2 = 0.9f;
	float fPieceScale3 = 1.0f;

	/// <summary>
	/// ResetPopup replaces this enumerator on every call, so StopCoroutine in the paging and back
	/// handlers targets the latest one.
	/// </summary>
	IEnumerator coroutineGetPiece;
	/// <summary>
	/// True while the reveal routine runs; the buttons check it so state does not change
	/// mid-animation.
	/// </summary>
	bool bGetPieceRoutine = false;
	
	public void Show(RectTransform _Parent, int _nIDX, System.Action _onClose)
	{
		base.Show(_Parent, _onClose);

		nCharacterIDX = _nIDX;
		ResetPopup(true);
	}

	/// <summary>
	/// The parameter is not read below; each call redraws everything from Costume data.
	/// </summary>
	void ResetPopup(bool _bCompleteStamp)
	{
		// Created fresh here but started only further down, when there are new pieces to reveal.
		coroutineGetPiece = GetPuzzleEffectRoutine();

		bool bBuy = false;
		int nPiecePrice = 0;

		textfontName.ID = Costume.GetBook(nCharacterIDX).NAME_TXT_ID;
		textfontSkillInfo.ID = Costume.GetBook(nCharacterIDX).DESC_TXT_ID;
		imgStamp.SetActive(false);

		bool bOpen = true;
		Costume.Puzzle tPazzleData = Costume.GetPuzzle(nCharacterIDX);

		// Owned pieces are shown, and each missing one is hidden and adds one unit to the price,
		// so after the loop bBuy and bOpen are always opposites.
		for (int i = 0; i < tPazzleData.piece.Length; i++)
		{
			imgPiece[i].sprite = listPuzzlePackage[nCharacterIDX].sprPuzzle[i];
			if (tPazzleData.piece[i])
			{
                imgPiece[i].gameObject.SetActive(true);
            }
			else
			{
                imgPiece[i].gameObject.SetActive(false);
				bBuy = true;
			    nPiecePrice += 1;
				bOpen = false;
            }
		}

		// With every piece owned, the puzzle is recorded as complete at once; the reveal routine
		// also records completion after its delay.
		if(bOpen == true)
		{
			Costume.SetPuzzleComplete(nCharacterIDX, bOpen);
		}
		

		if (bBuy)
		{
            objButtonBuy.SetActive(true);
            objButtonUse.SetActive(false);

			// Displayed price is missing pieces times the COSTUME_PRICE balance value, e.g. 3
			// missing pieces at a value of 100 shows 300.
			textPrice.text = (nPiecePrice * SOLVITIX.Balance.GetVaule(SOLVITIX.Balance.eType.COSTUME_PRICE)).ToString();
		}
		else
		{
            objButtonBuy.SetActive(false);
            objButtonUse.SetActive(true);

            // The costume in use is kept in PlayerPrefs under USE_COSTUME, defaulting to index 0.
            if (PlayerPrefs.GetInt("USE_COSTUME", 0) == nCharacterIDX)
            {
                objCheckOff.SetActive(false);
                objCheckOn.SetActive(true);
            }
            else
            {
                objCheckOff.SetActive(true);
                objCheckOn.SetActive(false);
            }
		}


		// Each piece marked new is parked hidden under objPuzzleFront and its new flag is cleared,
		// so it is revealed only once.
		for (int i = 0; i < tPazzleData.piece.Length; i++)
		{
            if (Costume.GetNewPice(nCharacterIDX, i))
            {
                imgPiece[i].transform.SetParent(objPuzzleFront.transform);
                imgPiece[i].gameObject.SetActive(false);
                Costume.SetNewPiece(nCharacterIDX, i, false);
            }
		}

		// Pending reveals come first: the stamp stays hidden and the routine shows it later if the
		// puzzle is complete. With nothing pending, a complete puzzle shows the stamp at once.
		if (objPuzzleFront.transform.childCount > 0)
        {
            imgStamp.SetActive(false);
            StartCoroutine(coroutineGetPiece);
		}
		else if(bOpen)
		{
            imgStamp.SetActive(true);
		}
        else
        {
            imgStamp.SetActive(false);
        }

        // Opening the page clears this costume's new flag.
        Costume.SetNewCostume(nCharacterIDX, false);
    }

	/// <summary>
	/// Waits 0.2 s and records completion. It then repeatedly picks a random remaining child of
	/// objPuzzleFront, pops it in with the two-phase scale and moves it under objPuzzleBack, which
	/// ends the loop once none remain.
	/// </summary>
	IEnumerator GetPuzzleEffectRoutine()
	{
		bGetPieceRoutine = true;

		yield return new WaitForSeconds(0.2f);

		bool bStamp = true;
		bool bComplete = true;


		Costume.Puzzle tPazzleData = Costume.GetPuzzle(nCharacterIDX);
		for (int i = 0; i < tPazzleData.piece.Length; i++)
		{
			if (tPazzleData.piece[i])
				continue;

			bStamp = false;
			bComplete = false;
		}
		
		Costume.SetPuzzleComplete(nCharacterIDX, bComplete);

		if (bComplete)
        {
            // Completion is sent to both Unity Analytics and Firebase with the character index.
            UnityEngine.Analytics.Analytics.CustomEvent("COSTUME_COMPLETE", new Dictionary<string, object> { { "IDX", nCharacterIDX } });
            FirebaseManager.SendEvent("COSTUME_COMPLETE", "IDX", nCharacterIDX);
        }

        if (objPuzzleFront.transform.childCount > 0)
        {
            yield return new WaitForSeconds(0.5f);
        }

		while (objPuzzleFront.transform.childCount > 0)
		{
			// Random.Range with int arguments excludes the max, so the index is always a valid
			// child.
			int nChild = Random.Range(0, objPuzzleFront.transform.childCount);
			GameObject objPiece = objPuzzleFront.transform.GetChild(nChild).gameObject;
			objPiece.SetActive(true);

			SOLVITIX.Sound.PlayEff(SOLVITIX.Sound.eType.FX_GET_PIECE);

			float fTime = 0.0f;
			Vector3 pos1 = new Vector3(fPieceScale1, fPieceScale1, 1.0f);
			Vector3 pos2 = new Vector3(fPieceScale2, fPieceScale2, 1.0f);

			objPiece.transform.localScale = pos1;
			while (fTime < fPieceSpeed1)
			{
				// The Lerp factor is elapsed time over duration, e.g. 0.1 s into the 0.2 s phase
				// gives scale 2 + (0.9 - 2) × 0.5 = 1.45.
				objPiece.transform.localScale = Vector3.Lerp(pos1, pos2, fTime / fPieceSpeed1);

				fTime += Time.deltaTime;
				yield return null;
			}


			fTime = 0.0f;
			pos1 = pos2;
			pos2 = new Vector3(fPieceScale3, fPieceScale3, 1.0f);

			objPiece.transform.localScale = pos1;
			while (fTime < fPieceSpeed2)
			{
				objPiece.transform.localScale = Vector3.Lerp(pos1, pos2, fTime / fPieceSpeed2);

				fTime += Time.deltaTime;
				yield return null;
			}

			// Snaps to the final scale because the loop can exit before the factor reaches 1.
			objPiece.transform.localScale = pos2;
			// Reparenting lowers objPuzzleFront's child count, which is the loop's exit condition.
			objPiece.transform.SetParent(objPuzzleBack.transform);
		}
		
		// The stamp uses the same two-phase pop-in as the pieces.
		if(bStamp)
		{
			SOLVITIX.Sound.PlayEff(SOLVITIX.Sound.eType.FX_COSTUMECOMPLETE);
			imgStamp.SetActive(true);

			float fTime = 0.0f;
			Vector3 pos1 = new Vector3(fPieceScale1, fPieceScale1, 1.0f);
			Vector3 pos2 = new Vector3(fPieceScale2, fPieceScale2, 1.0f);

			imgStamp.transform.localScale = pos1;
			while (fTime < fPieceSpeed1)
			{
				imgStamp.transform.localScale = Vector3.Lerp(pos1, pos2, fTime / fPieceSpeed1);

				fTime += Time.deltaTime;
				yield return null;
			}

			fTime = 0.0f;
			pos1 = pos2;
			pos2 = new Vector3(fPieceScale3, fPieceScale3, 1.0f);

			imgStamp.transform.localScale = pos1;
			while (fTime < fPieceSpeed2)
			{
				imgStamp.transform.localScale = Vector3.Lerp(pos1, pos2, fTime / fPieceSpeed2);

				fTime += Time.deltaTime;
				yield return null;
			}

			imgStamp.transform.localScale = pos2;
		}

		// Clears the lock so the buttons respond again.
		bGetPieceRoutine = false;

		yield break;
	}

	/// <summary>
	/// Marks this character as the costume in use and moves the check mark.
	/// </summary>
	public void ButtonUse()
	{
		SOLVITIX.Sound.PlayEff(SOLVITIX.Sound.eType.FX_CLICK);

		if (bGetPieceRoutine)
			return;

		PlayerPrefs.SetInt("USE_COSTUME", nCharacterIDX);

        objCheckOff.SetActive(false);
        objCheckOn.SetActive(true);
	}

	/// <summary>
	/// Counts the missing pieces and opens the shop if gold is short. Otherwise it deducts and
	/// saves the gold, adds each missing piece and flags it new so ResetPopup animates it, and sets
	/// the bought costume as in use.
	/// </summary>
	public void ButtonBuy()
	{
        SOLVITIX.Sound.PlayEff(SOLVITIX.Sound.eType.FX_CLICK);

        if (bGetPieceRoutine)
            return;

		int nPiecePrice = 0;


		Costume.Puzzle tPazzleData = Costume.GetPuzzle(nCharacterIDX);
		for (int i = 0; i < tPazzleData.piece.Length; i++)
		{
			if (tPazzleData.piece[i])
				continue;

			nPiecePrice += 1;
		}

		// 가격계산
		int nPrice = nPiecePrice * (int)SOLVITIX.Balance.GetVaule(SOLVITIX.Balance.eType.COSTUME_PRICE);

        // 골드가 남았는가?
        if (SOLVITIX.User.GOLD < nPrice)
        {
            PopupShop popup = SOLVITIX.Popup.Make<PopupShop>("PopupShop");
            popup.Show(this.GetComponent<RectTransform>(), true, ()=>{});
            return;
        }

		SOLVITIX.User.GOLD -= nPrice;
        SOLVITIX.User.Save();

		for (int i = 0; i < tPazzleData.piece.Length; i++)
		{
			if (tPazzleData.piece[i])
				continue;

			Costume.AddPuzzlePiece(nCharacterIDX, i);
			Costume.SetNewPiece(nCharacterIDX, i, true);
		}

		ResetPopup(false);

		PlayerPrefs.SetInt("USE_COSTUME", nCharacterIDX);

        objCheckOff.SetActive(false);
        objCheckOn.SetActive(true);
	}

	/// <summary>
	/// Stops the current reveal routine, then steps to the previous character unless already at
	/// index 0.
	/// </summary>
	public void ButtonPrev()
	{
        SOLVITIX.Sound.PlayEff(SOLVITIX.Sound.eType.FX_CLICK);

        if (bGetPieceRoutine)
            return;

		StopCoroutine(coroutineGetPiece);

		if (nCharacterIDX <= 0)
			return;

		nCharacterIDX--;
		ResetPopup(true);
	}

	public void ButtonNext()
	{
        SOLVITIX.Sound.PlayEff(SOLVITIX.Sound.eType.FX_CLICK);

        if (bGetPieceRoutine)
            return;
		
		StopCoroutine(coroutineGetPiece);

		// The upper bound 9 is fixed here, so listPuzzlePackage needs entries through index 9.
		if (nCharacterIDX >= 9)
			return;

		nCharacterIDX++;
		ResetPopup(true);
	}

	/// <summary>
	/// Stops the reveal routine before the base close.
	/// </summary>
	public override void ClickBack()
	{
		StopCoroutine(coroutineGetPiece);

		base.ClickBack();
	}
}
