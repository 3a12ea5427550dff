/*
 * A component with no fields or methods; adding it to an object changes nothing.
 */
using UnityEngine;

public class AdRewardButton : MonoBehaviour
{
}
