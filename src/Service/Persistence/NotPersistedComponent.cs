/*
 * Marker component; an object carrying it gets no entry when game objects are saved.
 */
using UnityEngine;

namespace Assets.Scripts.Service.Persistence
{
  public class NotPersistedComponent : MonoBehaviour
  {
    public NotPersistedComponent()
    {
    }
  }
}
