// Content: stands in for an onClick listener set up in the inspector, which Unity keeps in the
// prefab (the stand-in's UnityEvent keeps run-time listeners only, and clones drop them).
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Content
{
    public class UIPersistentListener : MonoBehaviour
    {
        public MonoBehaviour Target;
        public string MethodName;

        private void Awake()
        {
            MethodInfo method = Target.GetType().GetMethod(MethodName);
            GetComponent<Button>().onClick.AddListener(() => method.Invoke(Target, BindingFlags.DoNotWrapExceptions, null, null, null));
        }
    }
}
