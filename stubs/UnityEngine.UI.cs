// Stands in for Unity's UI image: only the members that src/ calls.
namespace UnityEngine.UI;

public class RawImage : Component
{
}
