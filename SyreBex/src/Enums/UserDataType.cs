/*
 * Tags kinds of user data with explicit codes, 1000 for pages and 1010 for dashboards. No member
 * has the value 0.
 */
namespace SyreBex.Enums
    {
    //-------------------------------------------------------------------------------

    public enum UserDataType
        {
        DashData_Page = 1000,
        DataData_Dashboard = 1010,
        }

    //-------------------------------------------------------------------------------

    }
