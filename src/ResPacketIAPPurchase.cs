/*
 * Reply to an in-app purchase that carries only the result code.
 */
using System;

[Serializable]
public class ResPacketIAPPurchase : ResPacketBase
{
}
