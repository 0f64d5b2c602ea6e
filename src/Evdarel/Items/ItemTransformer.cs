/*
 * Declares an empty ItemTransformer class with no members or behavior.
 */
namespace Evdarel.Items
{
    public class ItemTransformer 
    {
    }
}
