// Stands in for Unity's TextMeshPro text: only the members that src/ calls.
using UnityEngine;

namespace TMPro;

public class TextMeshProUGUI : Component
{
    public string text;
}
