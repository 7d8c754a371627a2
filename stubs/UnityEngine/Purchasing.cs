// Stand-in for UnityEngine.Purchasing: a product and its store id.
namespace UnityEngine.Purchasing
{
  public class Product
  {
    public Product(ProductDefinition definition) { this.definition = definition; }

    public ProductDefinition definition { get; }
  }

  public class ProductDefinition
  {
    public ProductDefinition(string id) { this.id = id; }

    public string id { get; }
  }
}
