// Stand-in for Unity: placeholder until the engine core lands.
namespace UnityEngine { }
