// Stand-in for the UPersian package (not the package): a Text that holds right-to-left text.
using UnityEngine.UI;

namespace UPersian.Components
{
    public class RtlText : Text
    {
    }
}
