/*
 * Declares the asynchronous calls for syncing dashboard user data with the server: list headers or
 * all records, fetch one item by UserDataType and Guid, and send lists to update or delete, each
 * with an optional timeout.
 */
using SyreBex.BindingModels;
using SyreBex.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SyreBex.Api
    { 
    public interface IApiInterface_DashboardSync
        {
        Task<ApiResponse<List<Dashboard_UserDataBindingModel>>> GetHeaders(TimeSpan? timeout = null);
        Task<ApiResponse<List<Dashboard_UserDataBindingModel>>> GetAll(TimeSpan? timeout = null);
        Task<ApiResponse<Dashboard_UserDataBindingModel>> Get(UserDataType dataType,  Guid dataID, TimeSpan? timeout = null);
        Task<ApiResponse<object>> UpdateDashboard(List<Dashboard_UserDataBindingModel> dashboardData, TimeSpan? timeout = null);
        Task<ApiResponse<object>> DeleteDashboard(List<Dashboard_DeleteUserDataBindingModel> dashboardData, TimeSpan? timeout = null);
        }    
    }
