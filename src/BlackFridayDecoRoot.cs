/*
 * Destroys its own object at start unless the stored last season event index is 1.
 */
using UnityEngine;

public class BlackFridayDecoRoot : MonoBehaviour
{
    public void Start()
    {
        if(PlayerPrefs.GetInt("LAST_SEASON_EVENT_INDEX", -1) != 1)
        {
            Destroy(gameObject);
        }
    }
}
