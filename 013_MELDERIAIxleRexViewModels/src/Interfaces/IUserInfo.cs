/*
 * Contract for the signed-in user's info: name, license state, expiry text, login and logout
 * commands, and an account URL.
 */
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface IUserInfo
  {
    string Expiration { get; }
    bool HasValidLicense { get; }
    string UserName { get; }
    ICommand CommandLogOut { get; set; }
    bool IsLoggedIn { get; }
    ICommand CommandLogIn { get; set; }
    string ManageAccountUrl { get; }
  }
}
