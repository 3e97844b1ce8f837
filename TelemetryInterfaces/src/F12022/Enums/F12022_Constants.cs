/*
 * Turns the numeric ids in the game's packets into display names and tyre symbols through static
 * lookup tables. Ids with gaps (tyre compounds, teams, drivers) sit in dictionaries, while ids
 * that run from 0 without gaps (tracks, penalties, infringements) index arrays directly, so an
 * array entry's position is its id. No lookup throws on an id it does not know: teams, drivers,
 * penalties and infringements fall back to a generated name holding the number, and tyres and
 * tracks to an empty name or symbol. The tables are built once by the static initialiser and are
 * only read after that.
 */
using System.Collections.Generic;
using TelemetryEngine.Telemetry;

namespace TelemetryInterfaces.F12022.Enums
{
    /// <summary>
    /// Names for the ids the game sends, from the appendices of the F1 22 UDP specification.
    /// </summary>
    public static class F12022_Constants
    {
        /// <summary>
        /// These symbol fields must stay above _visualTyres, because static fields initialise in
        /// text order and moving them below would put null symbols into that dictionary.
        /// </summary>
        static readonly TyreSymbol _tyreSoft = new TyreSymbol { Symbol = "S" };
        static readonly TyreSymbol _tyreMedium = new TyreSymbol { Symbol = "M" };
        static readonly TyreSymbol _tyreHard = new TyreSymbol { Symbol = "H" };
        static readonly TyreSymbol _tyreSuperSoft = new TyreSymbol { Symbol = "SS" };
        static readonly TyreSymbol _tyreInter = new TyreSymbol { Symbol = "I" };
        static readonly TyreSymbol _tyreWet = new TyreSymbol { Symbol = "W" };
        /// <summary>
        /// Each lookup hands out these same instances, so a change to one's Symbol shows through
        /// every later lookup of that compound; this one is what unknown compounds share.
        /// </summary>
        static readonly TyreSymbol _tyreUnknown = new TyreSymbol { Symbol = "" };

        /// <summary>
        /// Visual compounds: F1 16 = soft, 17 = medium, 18 = hard, 7 = inter, 8 = wet; F2 '19 15 =
        /// wet, 19 = super soft, 20 = soft, 21 = medium, 22 = hard.
        /// </summary>
        static readonly Dictionary<byte, (string Name, TyreSymbol Symbol)> _visualTyres = new Dictionary<byte, (string, TyreSymbol)>
        {
            { 7, ("Inter", _tyreInter) }, { 8, ("Wet", _tyreWet) }, { 15, ("Wet", _tyreWet) },
            { 16, ("Soft", _tyreSoft) }, { 17, ("Medium", _tyreMedium) }, { 18, ("Hard", _tyreHard) },
            { 19, ("Super Soft", _tyreSuperSoft) }, { 20, ("Soft", _tyreSoft) }, { 21, ("Medium", _tyreMedium) }, { 22, ("Hard", _tyreHard) },
        };

        /// <summary>
        /// Keyed by the game's team id, whose numbering has gaps; any id not listed falls back in
        /// GetTeamName to a generated name instead of failing.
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
        };

        /// <summary>
        /// Keyed by the game's driver id, which has gaps; the id 255 is never looked up here
        /// because GetDriverName handles it before reaching the table.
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
            { 70, "Rashid Nair" }, { 71, "Jack Tremblay" }, { 74, "Antonio Giovinazzi" }, { 75, "Robert Kubica" },
            { 78, "Nobuharu Matsushita" }, { 79, "Nikita Mazepin" }, { 80, "Guanya Zhou" }, { 81, "Mick Schumacher" },
            { 82, "Callum Ilott" }, { 83, "Juan Manuel Correa" }, { 84, "Jordan King" }, { 85, "Mahaveer Raghunathan" },
            { 86, "Tatiana Calderon" }, { 87, "Anthoine Hubert" }, { 88, "Guiliano Alesi" }, { 89, "Ralph Boschung" },
            { 90, "Michael Schumacher" }, { 91, "Dan Ticktum" }, { 92, "Marcus Armstrong" }, { 93, "Christian Lundgaard" },
            { 94, "Yuki Tsunoda" }, { 95, "Jehan Daruvala" }, { 96, "Gulherme Samaia" }, { 97, "Pedro Piquet" },
            { 98, "Felipe Drugovich" }, { 99, "Robert Shwartzman" }, { 100, "Roy Nissany" }, { 101, "Marino Sato" },
            { 102, "Aidan Jackson" }, { 103, "Casper Akkerman" }, { 109, "Jenson Button" }, { 110, "David Coulthard" },
            { 111, "Nico Rosberg" }, { 112, "Oscar Piastri" }, { 113, "Liam Lawson" }, { 114, "Juri Vips" },
            { 115, "Theo Pourchaire" }, { 116, "Richard Verschoor" }, { 117, "Lirim Zendeli" }, { 118, "David Beckmann" },
            { 119, "Gianluca Petecof" }, { 120, "Matteo Nannini" }, { 121, "Alessio Deledda" }, { 122, "Bent Viscaal" },
            { 123, "Enzo Fittipaldi" },
        };

        /// <summary>
        /// Indexed directly by track id, so entry n is id n and inserting or removing an entry
        /// shifts every name after it; the 31 entries cover ids 0 to 30.
        /// </summary>
        static readonly string[] _tracks =
        {
            "Melbourne", "Paul Ricard", "Shanghai", "Sakhir (Bahrain)", "Catalunya", "Monaco", "Montreal", "Silverstone",
            "Hockenheim", "Hungaroring", "Spa", "Monza", "Singapore", "Suzuka", "Abu Dhabi", "Texas", "Brazil", "Austria",
            "Sochi", "Mexico", "Baku (Azerbaijan)", "Sakhir Short", "Silverstone Short", "Texas Short", "Suzuka Short",
            "Hanoi", "Zandvoort", "Imola", "Portimão", "Jeddah", "Miami",
        };

        /// <summary>
        /// Indexed directly by penalty type, so order is meaning; the 18 entries name types 0 to
        /// 17.
        /// </summary>
        static readonly string[] _penalties =
        {
            "Drive through", "Stop Go", "Grid penalty", "Penalty reminder", "Time penalty", "Warning", "Disqualified",
            "Removed from formation lap", "Parked too long timer", "Tyre regulations", "This lap invalidated",
            "This and next lap invalidated", "This lap invalidated without reason", "This and next lap invalidated without reason",
            "This and previous lap invalidated", "This and previous lap invalidated without reason", "Retired", "Black flag timer",
        };

        /// <summary>
        /// Indexed directly by infringement type, so order is meaning; the 52 entries name types 0
        /// to 51.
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
            "Retired mechanical failure", "Retired terminally damaged", "Safety car falling too far back", "Black flag timer",
            "Unserved stop go penalty", "Unserved drive through penalty", "Engine component change", "Gearbox change",
            "League grid penalty", "Retry penalty", "Illegal time gain", "Mandatory pitstop",
        };

        /// <summary>
        /// The name of a visual tyre compound; an unknown compound has no name.
        /// </summary>
        public static string GetTyreName(byte visualCompound)
        {
            // TryGetValue keeps an unknown compound from throwing: 7 gives "Inter", while 0, which
            // is not a key, gives an empty name.
            return _visualTyres.TryGetValue(visualCompound, out var tyre) ? tyre.Name : "";
        }

        /// <summary>
        /// The symbol of a visual tyre compound; an unknown compound has an empty symbol.
        /// </summary>
        public static TyreSymbol GetTyreSymbol(byte visualCompound)
        {
            // Falls back to the shared empty symbol rather than null, so callers can read Symbol
            // on the result without checking it first.
            return _visualTyres.TryGetValue(visualCompound, out var tyre) ? tyre.Symbol : _tyreUnknown;
        }

        public static string GetTeamName(byte teamId)
        {
            // An id missing from the table still gets a readable name: 105 is not a key, so it
            // gives "Team 105".
            return _teams.TryGetValue(teamId, out var name) ? name : $"Team {teamId}";
        }

        /// <summary>
        /// Network humans (driver id 255) are named by their network id, counted from 1.
        /// </summary>
        public static string GetDriverName(byte driverId, byte networkId)
        {
            // 255 is tested before the table, so networkId matters only for that value and is
            // ignored for every other driver id.
            if (driverId == 255)
            {
                // The addition is done in int, so networkId 255 gives "Player 256" without
                // wrapping to 0, and networkId 0 gives "Player 1".
                return $"Player {networkId + 1}";
            }
            // Unlisted ids fall back to a generated name: 5 is not a key, so it gives "Driver 5".
            return _drivers.TryGetValue(driverId, out var name) ? name : $"Driver {driverId}";
        }

        /// <summary>
        /// -1 (unknown) and ids past the list have no name.
        /// </summary>
        public static string GetTrackName(sbyte trackId)
        {
            // sbyte can be negative, so both bounds are checked: -1 or any other negative, and any
            // id from 31 up, give an empty name, while 0 gives the first entry.
            return trackId >= 0 && trackId < _tracks.Length ? _tracks[trackId] : "";
        }

        public static string GetPenaltyName(byte penaltyType)
        {
            // A byte is never negative, so only the upper bound is checked: 17 gives the last
            // entry and 18 gives "Penalty 18".
            return penaltyType < _penalties.Length ? _penalties[penaltyType] : $"Penalty {penaltyType}";
        }

        public static string GetInfringementName(byte infringementType)
        {
            // Same rule as penalties: types 0 to 51 are named from the array, and 52 or above
            // gives a generated name such as "Infringement 52".
            return infringementType < _infringements.Length ? _infringements[infringementType] : $"Infringement {infringementType}";
        }
    }
}
