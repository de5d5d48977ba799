using Common;

namespace GraphEditor
{
    /// <summary>
    /// Attribute for class responsible for node.
    /// </summary>
    public class NodeProduct : BasicFactoryProduct
    {
        public NodeProduct(string productName) : base(productName) {}
    }
}
