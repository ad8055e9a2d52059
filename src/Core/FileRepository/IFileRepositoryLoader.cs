using System;

namespace GalsaNia.BW.Game.Core.FileRepository
{
    /// <summary>
    /// A loader for all <See cref="FileRepository"/>.
    /// </summary>
    public interface IFileRepositoryLoader
    {
        /// <summary>
        /// A predicate which provides a matcher for paths.<br />
        /// The string parameter represents the relative path.
        /// </summary>
        Predicate<string> MatchPath { get; }

        /// <summary>
        /// A loader to load raw bytes, this loader will only be invoked for paths, where <see cref="MatchPath"/> returns <c>true</c>.<br />
        /// The string parameter represents the relative path.
        /// </summary>
        Func<string, byte[]> Load { get; }
    }
}
