/*
 * Holds one process-wide game id in a static property.
 */
using System;

namespace Assets._GarvoVoLibs.TestHelpers
{
    public class CurrentTestHolder
    {
        public static Guid RequestedGameId { get; set; }
    }
}
