/*
 * Holds the frames of one sprite animation and the delay between them; frame numbers run from 0 to
 * GetAnimationCount() - 1.
 */
using UnityEngine;
using System.Collections.Generic;

// 스프라이트 애니메이션 한 묶음 (프레임 + 프레임 간격)
public class SpriteChunk
{
    public float DelayTime;
    private List<Sprite> listFrame = new List<Sprite>();

    public SpriteChunk(List<Sprite> _listFrame, float _fDelayTime)
    {
        // Keeps the caller's list itself, not a copy.
        listFrame = _listFrame;
        DelayTime = _fDelayTime;
    }

    public int GetAnimationCount()
    {
        return listFrame.Count;
    }

    // 마지막 프레임 이후는 null
    public Sprite GetAnimationFrame(int _nFrame)
    {
        if (_nFrame < 0 || _nFrame >= listFrame.Count)
            return null;
        return listFrame[_nFrame];
    }
}
