using Common;
using UnityEngine;
using Core;

#if UNITY_WINRT && !UNITY_EDITOR
#endif


public class PoolObjectData
{
    public string parentName;
}
