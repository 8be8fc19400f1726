/*
 * Holds an actor's buffs keyed by each definition's asset path, so adding a definition that is
 * already present re-adds it (stacking or adjusting time) rather than creating a second instance.
 * Start adds InitialBuffs, and Update removes expired buffs every frame.
 */
using System.Collections.Generic;
using Assets.Scripts.Components.Buff;
using Assets.Scripts.Service.Persistence;
using UnityEngine;
using Assets.Scripts.Service;

namespace Assets.Scripts.Components
{
[DisallowMultipleComponent]
public class BuffComponent : MonoBehaviour
{
    public BuffDefinition[] InitialBuffs;

    Dictionary<string, BuffInstance> mBuffs = new Dictionary<string, BuffInstance>();

    public IEnumerable<BuffInstance> Buffs
    {
        get
        {
            return mBuffs.Values;
        }
    }

    private void Start()
    {
        if (InitialBuffs != null && InitialBuffs.Length > 0)
        {
            foreach (var initialBuff in InitialBuffs)
            {
                AddBuff(initialBuff);
            }
        }
    }
    
    private void Update()
    {
        // Keys are collected first because removing entries while enumerating the dictionary's
        // values would throw.
        var removals = new List<string>();
        foreach (var buff in Buffs)
        {
            if (buff.IsExpired())
            {
                removals.Add(buff.Definition.GetAssetPath());
            }
        }

        foreach (var path in removals)
        {
            RemoveBuff(path);
        }
    }

    public void RemoveBuff(string key)
    {
        // An unknown key is ignored, and the entry leaves the dictionary before OnRemove runs.
        if (mBuffs.ContainsKey(key))
        {
            var removedBuff = mBuffs[key];
            mBuffs.Remove(key);
            removedBuff.OnRemove();
        }
    }

    public void AddBuff(BuffDefinition buff)
    {
        var buffName = buff.GetAssetPath();
        if (mBuffs.ContainsKey(buffName))
        {
            mBuffs[buffName].OnReAdd();
        }
        else
        {
            mBuffs.Add(buffName, buff.CreateInstance(gameObject));
            mBuffs[buffName].OnAdd();
        }
    }

    public bool HasBuff(BuffDefinition buff)
    {
        return mBuffs.ContainsKey(buff.GetAssetPath());
    }

    /// <summary>
    /// Returns false when the actor has no BuffComponent.
    /// </summary>
    public static bool HasBuff(GameObject actor, BuffDefinition buff)
    {
        var buffComp = actor.GetComponent<BuffComponent>();
        if (buffComp == null) return false;
        return buffComp.HasBuff(buff);
    }
}
}
