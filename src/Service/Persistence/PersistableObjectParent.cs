/*
 * Parent transform for persisted objects of one ParentType. When this object is active and
 * enabled, CallStart calls OnLevelLoaded on every active and enabled ILevelLoadedListener
 * component of each direct child. Deeper descendants are not visited.
 */
using UnityEngine;

namespace Assets.Scripts.Service.Persistence
{
  public class PersistableObjectParent : MonoBehaviour
  {
    public PersistableParentType ParentType;

    public PersistableObjectParent()
    {

    }

    public void CallStart()
    {
      if (!isActiveAndEnabled)
      {
        return;
      }

      foreach (Transform child in transform)
      {
        var comps = child.GetComponents<ILevelLoadedListener>();
        int compCount = comps.Length;
        for (int compIndex = 0; compIndex < compCount; ++compIndex)
        {
          var loadedListener = comps[compIndex];
          if ((loadedListener as MonoBehaviour).isActiveAndEnabled)
          {
            loadedListener.OnLevelLoaded();
          }
        }
      }
    }
  }
}
