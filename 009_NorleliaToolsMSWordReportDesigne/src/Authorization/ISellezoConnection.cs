using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Norlelia.Reporting.Word.DesignServiceClient;
using Norlelia.Tools.MSWordReportDesigner.Common;

namespace Norlelia.Tools.MSWordReportDesigner.Authorization
{
    /// <summary>
    /// Connection to the business-process server. In SellezoConnection, the login methods show
    /// failures themselves and return false, and the report methods need one login to have
    /// succeeded.
    /// </summary>
    public interface ISellezoConnection
    {
        Uri ServerUri { get; set; }
        UserSettings User { get; }
        bool Login(string userName, string userPassword, Server server, bool use2FA, string code2FA);
        bool LoginWithSso(Server server, LoginSsoResult loginSsoResult);
        Task<IEnumerable<WordReportMainInfoDto>> GetReportsMainInfoCollection();
        Task<WordReportSettingsDto> GetReportSettings(Guid reportId);
        Task<Stream> GetReportTemplate(Guid reportId);
        Task<BaseResponse> SaveReportTemplate(Guid reportId, Stream stream);
        DialogResult ShowLoginForm();
    }
}
