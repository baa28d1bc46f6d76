/// <summary>
/// Lists three goods, Seeds, Fertilizer and Sugar, with underlying values 0, 1 and 2.
/// </summary>
public enum Products
{
    Seeds,
    Fertilizer,
    Sugar
}
