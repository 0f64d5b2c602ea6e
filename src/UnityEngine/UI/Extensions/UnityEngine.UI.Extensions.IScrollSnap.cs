/*
 * IScrollSnap is an internal paging contract: change or query the current page, toggle lerping,
 * and start a screen change.
 */
namespace UnityEngine.UI.Extensions
{
    internal interface IScrollSnap
    {
        void ChangePage(int page);

        void SetLerp(bool value);

        int CurrentPage();

        void StartScreenChange();
    }
}
