/*
 * Keeps a stack of back-key handlers; on a frame where Escape goes down, only the most recently
 * added one runs. Remove drops the last matching entry, so a handler added twice needs two
 * removes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SOLVITIX;

// 백키 처리. 마지막에 등록된 이벤트부터 실행한다.
public class AndroidKeyMgr : Singleton<AndroidKeyMgr>
{
    private List<Action> listBackKeyEvent = new List<Action>();

    public void AddBackKeyEvent(Action _action)
    {
        if (_action != null)
            listBackKeyEvent.Add(_action);
    }

    public void RemoveBackKeyEvent(Action _action)
    {
        int nIdx = listBackKeyEvent.LastIndexOf(_action);
        if (nIdx >= 0)
            listBackKeyEvent.RemoveAt(nIdx);
    }

    public void Clear()
    {
        listBackKeyEvent.Clear();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && listBackKeyEvent.Count > 0)
        {
            listBackKeyEvent[listBackKeyEvent.Count - 1]();
        }
    }
}
