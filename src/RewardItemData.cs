/*
 * One granted reward: a server item id and its amount.
 */
using System;

[Serializable]
public class RewardItemData
{
    public ServerItemIndex item_index;
    public int value;
}
