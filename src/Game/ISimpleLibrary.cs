/*
 * Keyed library contracts: the base lists keys and updates, and the generic form looks items up by
 * id or by predicate, handing back the matched key through an out parameter.
 */
using System;
using System.Collections.Generic;

namespace Game
{
    public interface ISimpleLibrary
    {
        List<string> keys { get; }

        void update();
    }

    public interface ISimpleLibrary<T> : ISimpleLibrary where T : class
    {
        T itemById(string id);

        T find(Predicate<T> predicate, out string key);
    }
}
