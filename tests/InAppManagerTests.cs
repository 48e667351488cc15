using System;
using Xunit;

public class InAppManagerTests : Scene
{
    [Fact]
    public void PurchaseIsCancelledAndGrantsNothing()
    {
        bool granted = false;
        string cancelled = null;
        Action<string, string> onCancel = (productId, reason) => cancelled = productId;
        InAppManager.OnPurchaseCancel += onCancel;
        try
        {
            InAppManager.instance.Purchase(InAppSettings.Purchases.Premium2, productId => granted = true);
        }
        finally
        {
            InAppManager.OnPurchaseCancel -= onCancel;
        }
        Assert.False(granted);
        Assert.Equal("Premium2", cancelled);
    }
}
