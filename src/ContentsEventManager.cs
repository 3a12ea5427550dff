/// <summary>
/// Keeps the cohort sale packet last passed in; each new call replaces it.
/// </summary>
public class ContentsEventManager : MonoSingleton<ContentsEventManager>
{
    public PacketDataCohortSale cohortSaleInfo;

    public void SetCohortSaleInfo(PacketDataCohortSale cs)
    {
        cohortSaleInfo = cs;
    }
}
