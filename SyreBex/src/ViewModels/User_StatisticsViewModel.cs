/*
 * Per-user counters for races, poles, wins, podiums and laps, plus pending friend requests, total
 * distance and decimal average qualifying and finishing positions.
 */
namespace SyreBex.ViewModels
{
    public class User_StatisticsViewModel
    {
        public int PendingFriendRequests { get; set; }
        public int Races { get; set; }
        public int Poles { get; set; }
        public int Wins { get; set; }
        public int Podiums { get; set; }
        public int TotalLaps { get; set; }
        public decimal TotalDistanceM { get; set; }
        public decimal AvgQualifyingPosition { get; set; }
        public decimal AvgRaceFinishPosition { get; set; }
    }
}
