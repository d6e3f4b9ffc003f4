using System.Collections.Generic;

namespace GameEntities
{
    /// <summary>
    /// An encounter whose description has lines that change while it lives (recharge, growth stage...).
    /// </summary>
    public interface IGameEntityLiveDescription
    {
        void AppendLiveLines(List<string> lines);
    }
}
