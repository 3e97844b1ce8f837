namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// The game (and the way its telemetry is read) a reader serves. The number is kept in the
    /// user's settings (the last game launched), so the values below must never change; new games
    /// are added at the end.
    /// </summary>
    public enum GameInterfaces
    {
        /// <summary>
        /// The editor's preview reader, not a game.
        /// </summary>
        Player = 0,
        AC_PC = 1,
        ASSETTO_CORSA_UDP = 2,
        ACC = 3,
        AMS2 = 4,
        AMS2_SHARED_MEM = 5,
        F1_2020 = 6,
        F1_2021 = 7,
        F1_2022 = 8,
        F1_2023 = 9,
        F1_2024 = 10,
        FORZA_MOTORSPORT_7 = 11,
        FORZA_MOTORSPORT_2023 = 12,
        GRAN_TURISMO_SPORT = 13,
        GRAN_TURISMO_7 = 14,
        IRACING = 15,
        PROJECT_CARS_2 = 16,
        PROJECT_CARS_2_SHARED_MEM = 17,
        R3E = 18,
        AUTOMOBILISTA = 19,
        F1_2017 = 20,
        F1_2018 = 21,
        F1_2019 = 22,
        PROJECT_CARS_1 = 23,
        PROJECT_CARS_3 = 24,
        RF1 = 25,
        RF2 = 26,
        ForzaHorizon4 = 27,
        ForzaHorizon5 = 28,
        Kart_Kraft = 29,
        ACE = 30,
        PCARS_MOBILE = 31,
        F1_2019_SocketReader = 32,
        F1_2020_SocketReader = 33,
        F1_2021_SocketReader = 34,
        F1_2022_SocketReader = 35,
        F1_2023_SocketReader = 36,
        F1_2010_2024 = 37,
        F1_2016_2024 = 38,
        F1Generic2017 = 39,
        DirtRally_1 = 40,
        DirtRally_2 = 41,
        DirtRally2_0 = 42,
        D3X = 43,
        D4 = 44,
        RBR = 45,
        TMR2017 = 46,
        GSC = 47,
        Generic = 48,
        ForzaMotorsportRelay = 49,
        RaceRoom = 50,
        ProjectCARS_2 = 51,
    }
}
