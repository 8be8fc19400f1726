// Stand-in for the double-click detector script that comes with the StrateCam asset (src only declares a field of it).
using UnityEngine;

public class DoubleClickDetectorC : MonoBehaviour
{
}
