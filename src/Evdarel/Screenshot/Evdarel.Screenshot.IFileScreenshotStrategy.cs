/*
 * This screenshot strategy additionally exposes a Filepath string.
 */
namespace Evdarel.Screenshot
{
    public interface IFileScreenshotStrategy : IScreenshotStrategy
    {
        string Filepath { get; }
    }
}
