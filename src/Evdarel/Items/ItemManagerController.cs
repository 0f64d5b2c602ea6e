/*
 * Declares an empty controller bound to ItemManagerModel through its generic base; it adds no
 * members of its own.
 */
namespace Evdarel.Items
{
    public class ItemManagerController : BaseController<ItemManagerModel>
    {
    }
}
