/// <summary>
/// A store product's price as the store reports it.
/// </summary>
public class ProductMetadata
{
    public decimal localizedPrice;
    public string isoCurrencyCode;
}
