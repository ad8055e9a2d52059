using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Missions.Serialization
{
    /// <summary>
    /// Targets from LoadTargets are only instantiated, so their properties must not be read yet.
    /// SaveTarget returns false when nothing was written.
    /// </summary>
    interface IMissionTargetLoader
    {
        /// <summary>
        ///     Lädt alle möglichen <see cref="MissionTarget"/> [Unterklassen] die auf der aktuellen Map möglich sind.<br />
        ///     <b>Achtung</b>: Die Targets sind noch nicht samt aller Attribute deserialisiert, da die Klasse zunächst instanziert wird, bevor die Properties geladen werden.
        /// </summary>
        /// <param name="serializer">XML-Quelle</param>
        /// <returns>Eine IEnumerable<MissionTarget></returns> das nicht <c>null</c> sein darf.
        /// <exception cref="InvalidOperationException">Wird geworfen wenn die Mission durch einen MissionTargetLinker verlinkt wird, der einen der Targets nicht kennt.</exception>
        IEnumerable<MissionTarget> LoadTargets(IGraphSerializer serializer);

        /// <summary>
        ///     Seriealisiert ein geladenes <see cref="MissionTarget"/> in einen Deserializer.
        /// </summary>
        /// <param name="target">Das Ziel.</param>
        /// <param name="serializer">Die Ausgabe.</param>
        /// <returns><c>true</c> wenn das Target gespeichert wurde.</returns>
        bool SaveTarget(MissionTarget target, IGraphSerializer serializer);
    }
}
