/*
 * Turns the numeric ids of the F1 23 UDP format into display text: tyre compounds, teams, drivers,
 * tracks, penalty types and infringement types. Ids with gaps are looked up in dictionaries, and
 * runs of ids starting at 0 are looked up by array index, so the position of each array entry is
 * its id. An id that isn't in a table never throws: it gives an empty string, or generic text
 * built from the id for teams and drivers. The name tables are only read after static
 * initialisation. The tyre symbol cache is the one table that grows at run time, and it is guarded
 * by a lock.
 */
using System.Collections.Generic;
using TelemetryEngine.Telemetry;

namespace TelemetryInterfaces.F12023.Enums
{
    /// <summary>
    /// Names for the ids the F1 23 UDP format sends (the appendices of the game's published
    /// specification). An id missing from a table gives a generic name rather than an error.
    /// </summary>
    public static class F12023_Constants
    {
        #region Tyres

        // Visual compounds: F1 Modern 16-18 and 7, 8; F1 Classic 9, 10; F2 '19 15 and 19-22.
        static readonly Dictionary<byte, (string Name, string Symbol)> _tyres = new Dictionary<byte, (string, string)>
        {
            { 7, ("Intermediate", "I") }, { 8, ("Wet", "W") }, { 9, ("Dry", "D") }, { 10, ("Wet", "W") },
            { 15, ("Wet", "W") }, { 16, ("Soft", "S") }, { 17, ("Medium", "M") }, { 18, ("Hard", "H") },
            { 19, ("Super Soft", "SS") }, { 20, ("Soft", "S") }, { 21, ("Medium", "M") }, { 22, ("Hard", "H") },
        };

        /// <summary>
        /// Filled on demand by GetTyreSymbol and keyed by the symbol letter, not the compound id.
        /// Compounds 8, 10 and 15 all map to "W" and so share one TyreSymbol, and every unknown
        /// compound id shares one entry as well.
        /// </summary>
        static readonly Dictionary<string, TyreSymbol> _tyreSymbols = new Dictionary<string, TyreSymbol>();

        /// <summary>
        /// The name of a visual tyre compound, e.g. 16 gives "Soft"; an unknown id gives "".
        /// </summary>
        public static string GetTyreName(byte visualCompound)
        {
            // TryGetValue gives a miss instead of an exception. For example, 19 gives "Super Soft"
            // and 11, which has no entry, gives an empty string.
            return _tyres.TryGetValue(visualCompound, out var tyre) ? tyre.Name : string.Empty;
        }

        /// <summary>
        /// The symbol drawn for a visual tyre compound, e.g. 16 gives "S"; an unknown id gives an
        /// empty symbol. Symbols are shared, one per letter.
        /// </summary>
        public static TyreSymbol GetTyreSymbol(byte visualCompound)
        {
            // The letter is resolved before taking the lock, because _tyres is only ever read and
            // needs no guarding.
            string strSymbol = _tyres.TryGetValue(visualCompound, out var tyre) ? tyre.Symbol : string.Empty;
            // Dictionary is not safe for concurrent writes. The lookup and the insert must happen
            // as one step, or two threads could each create a symbol for the same letter and one
            // of them would be overwritten.
            lock (_tyreSymbols)
            {
                // On a hit the cached instance is returned, so repeated calls for compound 16 give
                // the same object each time.
                if (!_tyreSymbols.TryGetValue(strSymbol, out var symbol))
                {
                    // Created once per letter. Every caller asking for that letter gets this
                    // instance, so any change made to it is seen by all of them.
                    symbol = new TyreSymbol { Symbol = strSymbol };
                    // Stored before returning, so the next call for this letter takes the cached
                    // branch.
                    _tyreSymbols[strSymbol] = symbol;
                }
                // Returning inside the lock block still releases the lock when the method exits.
                return symbol;
            }
        }

        #endregion

        #region Teams and drivers

        /// <summary>
        /// Team ids have gaps (nothing between 9 and 85, and no 105), which is why a dictionary
        /// keyed by the byte id is used instead of an array.
        /// </summary>
        static readonly Dictionary<byte, string> _teams = new Dictionary<byte, string>
        {
            { 0, "Mercedes" }, { 1, "Ferrari" }, { 2, "Red Bull Racing" }, { 3, "Williams" }, { 4, "Aston Martin" },
            { 5, "Alpine" }, { 6, "Alpha Tauri" }, { 7, "Haas" }, { 8, "McLaren" }, { 9, "Alfa Romeo" },
            { 85, "Mercedes 2020" }, { 86, "Ferrari 2020" }, { 87, "Red Bull 2020" }, { 88, "Williams 2020" },
            { 89, "Racing Point 2020" }, { 90, "Renault 2020" }, { 91, "Alpha Tauri 2020" }, { 92, "Haas 2020" },
            { 93, "McLaren 2020" }, { 94, "Alfa Romeo 2020" }, { 95, "Aston Martin DB11 V12" },
            { 96, "Aston Martin Vantage F1 Edition" }, { 97, "Aston Martin Vantage Safety Car" }, { 98, "Ferrari F8 Tributo" },
            { 99, "Ferrari Roma" }, { 100, "McLaren 720S" }, { 101, "McLaren Artura" },
            { 102, "Mercedes AMG GT Black Series Safety Car" }, { 103, "Mercedes AMG GTR Pro" }, { 104, "F1 Custom Team" },
            { 106, "Prema '21" }, { 107, "Uni-Virtuosi '21" }, { 108, "Carlin '21" }, { 109, "Hitech '21" },
            { 110, "Art GP '21" }, { 111, "MP Motorsport '21" }, { 112, "Charouz '21" }, { 113, "Dams '21" },
            { 114, "Campos '21" }, { 115, "BWT '21" }, { 116, "Trident '21" }, { 117, "Mercedes AMG GT Black Series" },
            { 118, "Mercedes '22" }, { 119, "Ferrari '22" }, { 120, "Red Bull Racing '22" }, { 121, "Williams '22" },
            { 122, "Aston Martin '22" }, { 123, "Alpine '22" }, { 124, "Alpha Tauri '22" }, { 125, "Haas '22" },
            { 126, "McLaren '22" }, { 127, "Alfa Romeo '22" }, { 128, "Konnersport '22" }, { 129, "Konnersport" },
            { 130, "Prema '22" }, { 131, "Virtuosi '22" }, { 132, "Carlin '22" }, { 133, "MP Motorsport '22" },
            { 134, "Charouz '22" }, { 135, "Dams '22" }, { 136, "Campos '22" }, { 137, "Van Amersfoort Racing '22" },
            { 138, "Trident '22" }, { 139, "Hitech '22" }, { 140, "Art GP '22" },
        };

        /// <summary>
        /// Driver ids are sparse as well. Id 255 has no entry here because GetDriverName handles it
        /// before consulting this table.
        /// </summary>
        static readonly Dictionary<byte, string> _drivers = new Dictionary<byte, string>
        {
            { 0, "Carlos Sainz" }, { 1, "Daniil Kvyat" }, { 2, "Daniel Ricciardo" }, { 3, "Fernando Alonso" },
            { 4, "Felipe Massa" }, { 6, "Kimi Räikkönen" }, { 7, "Lewis Hamilton" }, { 9, "Max Verstappen" },
            { 10, "Nico Hulkenburg" }, { 11, "Kevin Magnussen" }, { 12, "Romain Grosjean" }, { 13, "Sebastian Vettel" },
            { 14, "Sergio Perez" }, { 15, "Valtteri Bottas" }, { 17, "Esteban Ocon" }, { 19, "Lance Stroll" },
            { 20, "Arron Barnes" }, { 21, "Martin Giles" }, { 22, "Alex Murray" }, { 23, "Lucas Roth" },
            { 24, "Igor Correia" }, { 25, "Sophie Levasseur" }, { 26, "Jonas Schiffer" }, { 27, "Alain Forest" },
            { 28, "Jay Letourneau" }, { 29, "Esto Saari" }, { 30, "Yasar Atiyeh" }, { 31, "Callisto Calabresi" },
            { 32, "Naota Izum" }, { 33, "Howard Clarke" }, { 34, "Wilheim Kaufmann" }, { 35, "Marie Laursen" },
            { 36, "Flavio Nieves" }, { 37, "Peter Belousov" }, { 38, "Klimek Michalski" }, { 39, "Santiago Moreno" },
            { 40, "Benjamin Coppens" }, { 41, "Noah Visser" }, { 42, "Gert Waldmuller" }, { 43, "Julian Quesada" },
            { 44, "Daniel Jones" }, { 45, "Artem Markelov" }, { 46, "Tadasuke Makino" }, { 47, "Sean Gelael" },
            { 48, "Nyck De Vries" }, { 49, "Jack Aitken" }, { 50, "George Russell" }, { 51, "Maximilian Günther" },
            { 52, "Nirei Fukuzumi" }, { 53, "Luca Ghiotto" }, { 54, "Lando Norris" }, { 55, "Sérgio Sette Câmara" },
            { 56, "Louis Delétraz" }, { 57, "Antonio Fuoco" }, { 58, "Charles Leclerc" }, { 59, "Pierre Gasly" },
            { 62, "Alexander Albon" }, { 63, "Nicholas Latifi" }, { 64, "Dorian Boccolacci" }, { 65, "Niko Kari" },
            { 66, "Roberto Merhi" }, { 67, "Arjun Maini" }, { 68, "Alessio Lorandi" }, { 69, "Ruben Meijer" },
            { 70, "Rashid Nair" }, { 71, "Jack Tremblay" }, { 72, "Devon Butler" }, { 73, "Lukas Weber" },
            { 74, "Antonio Giovinazzi" }, { 75, "Robert Kubica" }, { 76, "Alain Prost" }, { 77, "Ayrton Senna" },
            { 78, "Nobuharu Matsushita" }, { 79, "Nikita Mazepin" }, { 80, "Guanya Zhou" }, { 81, "Mick Schumacher" },
            { 82, "Callum Ilott" }, { 83, "Juan Manuel Correa" }, { 84, "Jordan King" }, { 85, "Mahaveer Raghunathan" },
            { 86, "Tatiana Calderon" }, { 87, "Anthoine Hubert" }, { 88, "Guiliano Alesi" }, { 89, "Ralph Boschung" },
            { 90, "Michael Schumacher" }, { 91, "Dan Ticktum" }, { 92, "Marcus Armstrong" }, { 93, "Christian Lundgaard" },
            { 94, "Yuki Tsunoda" }, { 95, "Jehan Daruvala" }, { 96, "Gulherme Samaia" }, { 97, "Pedro Piquet" },
            { 98, "Felipe Drugovich" }, { 99, "Robert Schwartzman" }, { 100, "Roy Nissany" }, { 101, "Marino Sato" },
            { 102, "Aidan Jackson" }, { 103, "Casper Akkerman" }, { 109, "Jenson Button" }, { 110, "David Coulthard" },
            { 111, "Nico Rosberg" }, { 112, "Oscar Piastri" }, { 113, "Liam Lawson" }, { 114, "Juri Vips" },
            { 115, "Theo Pourchaire" }, { 116, "Richard Verschoor" }, { 117, "Lirim Zendeli" }, { 118, "David Beckmann" },
            { 121, "Alessio Deledda" }, { 122, "Bent Viscaal" }, { 123, "Enzo Fittipaldi" }, { 125, "Mark Webber" },
            { 126, "Jacques Villeneuve" }, { 127, "Callie Mayer" }, { 128, "Noah Bell" }, { 129, "Jake Hughes" },
            { 130, "Frederik Vesti" }, { 131, "Olli Caldwell" }, { 132, "Logan Sargeant" }, { 133, "Cem Bolukbasi" },
            { 134, "Ayumu Iwasa" }, { 135, "Clement Novalak" }, { 136, "Jack Doohan" }, { 137, "Amaury Cordeel" },
            { 138, "Dennis Hauger" }, { 139, "Calan Williams" }, { 140, "Jamie Chadwick" }, { 141, "Kamui Kobayashi" },
            { 142, "Pastor Maldonado" }, { 143, "Mika Hakkinen" }, { 144, "Nigel Mansell" },
        };

        /// <summary>
        /// The team's name, e.g. 0 gives "Mercedes"; an unknown id gives "Team " and the id.
        /// </summary>
        public static string GetTeamName(byte teamId)
        {
            // A missing id still gives a readable label. For example, 105 has no entry, so it
            // gives "Team 105".
            return _teams.TryGetValue(teamId, out var strName) ? strName : "Team " + teamId;
        }

        /// <summary>
        /// The AI driver's name. Driver id 255 is a network human, named "Player" and the one-based
        /// network id (the participant record replaces it with the name sent); another unknown id
        /// gives "Driver " and the id.
        /// </summary>
        public static string GetDriverName(byte driverId, byte networkId)
        {
            // Checked before the table lookup, so 255 never falls through to the generic "Driver
            // 255" text.
            if (driverId == 255)
            {
                // The byte is promoted to int before adding 1, so networkId 255 gives "Player 256"
                // without wrapping, and networkId 0 gives "Player 1".
                return "Player " + (networkId + 1);
            }
            // For example, id 5 is not in the table, so it gives "Driver 5".
            return _drivers.TryGetValue(driverId, out var strName) ? strName : "Driver " + driverId;
        }

        #endregion

        #region Tracks

        /// <summary>
        /// Indexed by track id: 33 entries covering ids 0 to 32. Inserting or removing an entry
        /// shifts the name of every later id, so new tracks go on the end.
        /// </summary>
        static readonly string[] _tracks =
        {
            "Melbourne", "Paul Ricard", "Shanghai", "Sakhir (Bahrain)", "Catalunya", "Monaco", "Montreal", "Silverstone",
            "Hockenheim", "Hungaroring", "Spa", "Monza", "Singapore", "Suzuka", "Abu Dhabi", "Texas", "Brazil", "Austria",
            "Sochi", "Mexico", "Baku (Azerbaijan)", "Sakhir Short", "Silverstone Short", "Texas Short", "Suzuka Short",
            "Hanoi", "Zandvoort", "Imola", "Portimão", "Jeddah", "Miami", "Las Vegas", "Losail",
        };

        /// <summary>
        /// The track's name, e.g. 7 gives "Silverstone"; -1 (unknown) or an unknown id gives "".
        /// </summary>
        public static string GetTrackName(sbyte trackId)
        {
            // The parameter is signed, so the lower bound check is needed to turn -1 into an empty
            // string rather than an index out of range. For example, 32 gives "Losail" and 33
            // gives an empty string.
            return trackId >= 0 && trackId < _tracks.Length ? _tracks[trackId] : string.Empty;
        }

        #endregion

        #region Penalties

        /// <summary>
        /// Indexed by penalty type: 18 entries, ids 0 to 17. As with the track array, the order is
        /// the mapping, so entries must not be reordered.
        /// </summary>
        static readonly string[] _penalties =
        {
            "Drive through", "Stop Go", "Grid penalty", "Penalty reminder", "Time penalty", "Warning", "Disqualified",
            "Removed from formation lap", "Parked too long timer", "Tyre regulations", "This lap invalidated",
            "This and next lap invalidated", "This lap invalidated without reason", "This and next lap invalidated without reason",
            "This and previous lap invalidated", "This and previous lap invalidated without reason", "Retired", "Black flag timer",
        };

        /// <summary>
        /// Indexed by infringement type: 55 entries, ids 0 to 54. Only the position of a string
        /// maps it to its id.
        /// </summary>
        static readonly string[] _infringements =
        {
            "Blocking by slow driving", "Blocking by wrong way driving", "Reversing off the start line", "Big Collision",
            "Small Collision", "Collision failed to hand back position single", "Collision failed to hand back position multiple",
            "Corner cutting gained time", "Corner cutting overtake single", "Corner cutting overtake multiple",
            "Crossed pit exit lane", "Ignoring blue flags", "Ignoring yellow flags", "Ignoring drive through",
            "Too many drive throughs", "Drive through reminder serve within n laps", "Drive through reminder serve this lap",
            "Pit lane speeding", "Parked for too long", "Ignoring tyre regulations", "Too many penalties", "Multiple warnings",
            "Approaching disqualification", "Tyre regulations select single", "Tyre regulations select multiple",
            "Lap invalidated corner cutting", "Lap invalidated running wide", "Corner cutting ran wide gained time minor",
            "Corner cutting ran wide gained time significant", "Corner cutting ran wide gained time extreme",
            "Lap invalidated wall riding", "Lap invalidated flashback used", "Lap invalidated reset to track",
            "Blocking the pitlane", "Jump start", "Safety car to car collision", "Safety car illegal overtake",
            "Safety car exceeding allowed pace", "Virtual safety car exceeding allowed pace", "Formation lap below allowed speed",
            "Formation lap parking", "Retired mechanical failure", "Retired terminally damaged", "Safety car falling too far back",
            "Black flag timer", "Unserved stop go penalty", "Unserved drive through penalty", "Engine component change",
            "Gearbox change", "Parc Fermé change", "League grid penalty", "Retry penalty", "Illegal time gain",
            "Mandatory pitstop", "Attribute assigned",
        };

        /// <summary>
        /// The penalty type's name, e.g. 4 gives "Time penalty"; an unknown id gives "".
        /// </summary>
        public static string GetPenaltyName(byte penaltyType)
        {
            // A byte can't be negative, so the upper bound check alone keeps the index valid.
            // Types 18 to 255 give an empty string.
            return penaltyType < _penalties.Length ? _penalties[penaltyType] : string.Empty;
        }

        /// <summary>
        /// The infringement type's name, e.g. 17 gives "Pit lane speeding"; an unknown id gives "".
        /// </summary>
        public static string GetInfringementName(byte infringementType)
        {
            // The same upper bound check as GetPenaltyName. Types 55 to 255 give an empty string,
            // and 54 gives "Attribute assigned".
            return infringementType < _infringements.Length ? _infringements[infringementType] : string.Empty;
        }

        #endregion
    }
}
