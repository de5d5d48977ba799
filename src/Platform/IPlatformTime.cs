/*
 * Declares the current local and UTC times as DateTime properties.
 */
using System;

namespace Platform {
    public interface IPlatformTime {
        DateTime now { get; }
        DateTime nowUtc { get; }
    }
}
