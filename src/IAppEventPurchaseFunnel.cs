/// <summary>
/// One method sends a purchase funnel event, given the coins held before and the step reached.
/// </summary>
public interface IAppEventPurchaseFunnel
{
    void SendAppEventPurchaseFunnel(int beforeCoin, AppEventManager.PurchaseReachedStep step);
}
