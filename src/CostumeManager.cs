/*
 * Reads a costume's table row through Costume.GetBook and applies its effects: extra bubbles, a
 * skill gauge bonus for one bubble color and a score bonus for one pop type. It can also grant one
 * random missing puzzle piece of a chapter's costume.
 */
using System.Collections.Generic;
using UnityEngine;

//===========================================
// 사용중인 코스튬 효과
//===========================================
public class CostumeManager
{
	// 추가 버블 수
	public static int AddBubble(int _nCostume)
	{
		return Costume.GetBook(_nCostume).ADD_BUBBLE;
	}

	// 해당 색의 스킬 게이지 추가량
	public static int AddGageUp(int _nCostume, BubbleColor _eColor)
	{
		Costume.Book book = Costume.GetBook(_nCostume);
		return book.ADD_GAGE > 0 && book.GAGE_COLOR == _eColor ? book.ADD_GAGE : 0;
	}

	// 코스튬 효과가 더해진 점수
	public static int AddPopScore(int _nCostume, BubblePopType _eType, int _nScore)
	{
		Costume.Book book = Costume.GetBook(_nCostume);
		if (book.ADD_SCORE_PERCENT > 0 && book.POP_TYPE == _eType)
			return _nScore + _nScore * book.ADD_SCORE_PERCENT / 100;
		return _nScore;
	}

	// 챕터의 코스튬(챕터 + 1)에서 없는 조각 하나를 준다
	public static bool AddRandomPuzzlePiece(int _nChapter)
	{
		// The costume index is clamped to 1..MAX_CNT-1. For example, chapter 0 maps to costume 1.
		int nIdx = _nChapter + 1;
		if (nIdx < 1) nIdx = 1;
		if (nIdx >= Costume.MAX_CNT) nIdx = Costume.MAX_CNT - 1;

		List<int> listPiece = new List<int>();
		for (int i = 0; i < Costume.MAX_PIECE; ++i)
		{
			if (!Costume.GetPuzzlePiece(nIdx, i))
				listPiece.Add(i);
		}

		// Returns false without changing anything when every piece is already owned.
		if (listPiece.Count <= 0)
			return false;

		int nPiece = listPiece[Random.Range(0, listPiece.Count)];
		Costume.AddPuzzlePiece(nIdx, nPiece);
		// Marks both the costume and the piece as new after adding the piece.
		Costume.SetNewCostume(nIdx, true);
		Costume.SetNewPiece(nIdx, nPiece, true);
		return true;
	}
}
