// Stand-ins for Unity's UI, EventSystems, TextMeshPro, Cinemachine and Facepunch transport packages.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Scrollbar : MonoBehaviour
    {
        public float value;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; private set; }

        private void OnEnable() => current = this;
        /// <summary>
        /// Only records the object; Unity's EventSystem also sends deselect and select events to
        /// the objects involved.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace TMPro
{
    public class TMP_InputField : MonoBehaviour
    {
        public string text;
    }

    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text;
        public Color32 color;
    }
}

namespace Cinemachine
{
    public class CinemachineFreeLook : MonoBehaviour
    {
        public int Priority = 10;
    }
}

namespace Netcode.Transports.Facepunch
{
    public class FacepunchTransport : MonoBehaviour
    {
        public ulong targetSteamId;
    }
}
