/*
 * Holds one daily-reward row's labels, icons, claimable marker and check mark, filled by
 * UIEventDaily.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEventDailyItem : MonoBehaviour
{
    //Normal
    public Text day;
    public Image itemIcon;
    public Image goldIcon;
    public Text desc;
    public Text count;

    public GameObject canReceive;
    public GameObject check;
}
