/*
 * Contract with a single parameterless Initialize call that returns nothing.
 */
namespace MiraDex.UseCases.MacCatalyst.Plugins.NativeApiBinding;

public interface INativeApiBinding
{
    void Initialize();
}
