// Stand-in for the QuadaTra REST backend: sign-up, sign-in, guest tokens, verification codes, profile, passwords, push notifications.
using IxvoMex.Model;
using IxvoMex.Utility;

namespace QuadaTra.Server
{
    public partial class Store
    {
        static void MapUsers(WebApplication app)
        {
            app.MapPost("/api/User/AuthV2", async (HttpRequest r, Store s) => s.SignIn(await Body<User>(r)));
            app.MapPost("/api/User/RegisterV2", async (HttpRequest r, Store s) => s.SignUp(await Body<User>(r)));
            app.MapPost("/api/User/NoAuthV2", (Store s) => new Dictionary<string, string> { ["S"] = "Success", ["Result"] = s.NewToken(-1) });
            app.MapGet("/api/User/{id:int}/MyProfile", (int id, Store s) => s.UserById(id) is User u ? Ok(Public(u, null)) : Fail<User>(NoUser));
            app.MapPost("/api/User/{id:int}/UpdateProfileV2", async (int id, HttpRequest r, Store s) => Done(s.UpdateProfile(id, await Body<User>(r))));
            app.MapPost("/api/User/SendPassword", async (HttpRequest r, Store s) => Done(s.SendPassword(await Body<User>(r))));
            app.MapPost("/api/User/ResetPassword", async (HttpRequest r, Store s) => Done(s.ResetPassword(await Body<User>(r))));
            app.MapPost("/api/User/{id:int}/UpdatePassword", async (int id, HttpRequest r, Store s) => Done(s.UpdatePassword(id, await Body<User>(r))));
            app.MapPost("/api/User/{id:int}/UpdateMobileNumber", async (int id, HttpRequest r, Store s) => Done(s.UpdateMobileNumber(id, await Body<User>(r))));
            app.MapPost("/api/User/{id:int}/VerifyMobileNumber", async (int id, HttpRequest r, Store s) => Done(s.VerifyMobileNumber(id, await Body<User>(r))));
            app.MapGet("/api/notification/user/{id:int}/push", (int id, Store s) =>
                Ok(s.Notifications.Where(n => n.UserId == id).OrderByDescending(n => n.CreatedDate).Cast<PushNotificationTemplate>().ToList()));
            app.MapPost("/api/User/{id:int}/RegisterFCMId", async (int id, HttpRequest r, Store s) =>
            {
                var token = (await Body<AppRegistration>(r)).AppId;
                bool ok = s.UserById(id) != null && !string.IsNullOrWhiteSpace(token);
                if (ok)
                {
                    s.PushTokens[id] = token;
                }
                return Ok(new RegisterAppResult { Ok = ok });
            });
        }

        string NewToken(int userId)
        {
            var token = Guid.NewGuid().ToString("N");
            Tokens[token] = userId;
            return token;
        }

        static User Public(User u, string token)
        {
            var copy = QuadaTraServer.Copy(u);
            copy.Password = null;
            copy.Token = token;
            return copy;
        }

        User ByMobile(string mobile) => Users.Find(u => u.MobileNumber == mobile?.Trim());

        User ByMail(string mail) => Users.Find(u => Same(u.EmailId, mail));

        static bool IsMobile(string mobile) => mobile?.Length == 10 && mobile.All(char.IsDigit);

        GenericJSONResponse<User> SignIn(User login)
        {
            bool byMail = !string.IsNullOrWhiteSpace(login.EmailId);
            var what = byMail ? "e-mail id" : "mobile number";
            var u = byMail ? ByMail(login.EmailId) : ByMobile(login.MobileNumber);
            if (u == null)
            {
                return Fail<User>($"No account is registered with this {what}. Please sign up.");
            }
            if (u.Password != login.Password)
            {
                return Fail<User>($"Incorrect {what} or password. Please try again.");
            }
            return Ok(Public(u, NewToken(u.Id)));
        }

        GenericJSONResponse<User> SignUp(User n)
        {
            var mobile = n.MobileNumber?.Trim();
            var mail = n.EmailId?.Trim().ToLowerInvariant();
            string error = !IsMobile(mobile) ? "Enter a valid 10 digit mobile number."
                : string.IsNullOrWhiteSpace(n.FName) ? "Enter your first name."
                : (n.Password ?? "").Length < 6 ? Constants.MinLengthPasswordErrorMessage
                : !string.IsNullOrEmpty(mail) && !UtilityMethods.IsValidEmail(mail) ? "Enter a valid e-mail id."
                : !string.IsNullOrEmpty(mail) && ByMail(mail) != null ? "This e-mail id is already registered. Please sign in."
                : null;
            if (error != null)
            {
                return Fail<User>(error);
            }
            if (ByMobile(mobile) != null)
            {
                return Fail<User>("This mobile number is already registered. Please sign in.", (int)ErrorCode.PhoneNumberAlreadyExist);
            }
            var u = new User
            {
                Id = NextId(Users.Select(x => x.Id), 1),
                FName = n.FName.Trim(),
                LName = n.LName?.Trim(),
                EmailId = mail,
                Password = n.Password,
                MobileNumber = mobile,
                SendSMS = true,
                SendEmail = true,
                SendInAppNotification = true
            };
            Users.Add(u);
            SendCode(u);
            return Ok(Public(u, NewToken(u.Id)));
        }

        void SendCode(User u)
        {
            var code = Random.Shared.Next(1000, 10000);
            VerificationCodes[u.Id] = code;
            Text(u.MobileNumber, $"{code} is your QuadaTra verification code.");
        }

        string UpdateMobileNumber(int id, User body)
        {
            var u = UserById(id);
            var mobile = string.IsNullOrWhiteSpace(body.MobileNumber) ? u?.MobileNumber : body.MobileNumber.Trim();
            string error = u == null ? NoUser
                : !IsMobile(mobile) ? "Enter a valid 10 digit mobile number."
                : ByMobile(mobile) is User other && other != u ? "This mobile number is registered with another account."
                : null;
            if (error == null)
            {
                u.MobileNumber = mobile;
                u.MobileVerified = false;
                SendCode(u);
            }
            return error;
        }

        string VerifyMobileNumber(int id, User body)
        {
            if (!VerificationCodes.TryGetValue(id, out var code) || code != body.MobileVerficationCode)
            {
                return "The code you entered is not correct. Please try again.";
            }
            VerificationCodes.Remove(id);
            UserById(id).MobileVerified = true;
            return null;
        }

        string UpdateProfile(int id, User p)
        {
            var u = UserById(id);
            var mail = p.EmailId?.Trim().ToLowerInvariant();
            if (u == null || !string.IsNullOrEmpty(mail) && Users.Any(x => x != u && Same(x.EmailId, mail)))
            {
                return u == null ? NoUser : "This e-mail id is registered with another account.";
            }
            u.FName = string.IsNullOrWhiteSpace(p.FName) ? u.FName : p.FName.Trim();
            u.LName = p.LName?.Trim();
            u.EmailId = mail;
            u.SendSMS = p.SendSMS;
            u.SendEmail = p.SendEmail;
            u.SendInAppNotification = p.SendInAppNotification;
            u.BirthDay = p.BirthDay;
            u.Anniversary = p.Anniversary;
            return null;
        }

        string SendPassword(User body)
        {
            var u = ByMobile(body.MobileNumber);
            if (u == null)
            {
                return "This mobile number is not registered with QuadaTra.";
            }
            Text(u.MobileNumber, $"Your QuadaTra password is {u.Password}");
            return null;
        }

        string ResetPassword(User body)
        {
            var u = string.IsNullOrWhiteSpace(body.EmailId) ? ByMobile(body.MobileNumber) : ByMail(body.EmailId);
            if (u == null || !VerificationCodes.TryGetValue(u.Id, out var code) || code != body.ResetPasswordCode)
            {
                return "The code you entered is not correct. Please try again.";
            }
            var error = SetPassword(u, u.Password, body.NewPassword);
            if (error == null)
            {
                VerificationCodes.Remove(u.Id);
            }
            return error;
        }

        string UpdatePassword(int id, User body) => UserById(id) is User u ? SetPassword(u, body.Password, body.NewPassword) : NoUser;

        static string SetPassword(User u, string old, string password)
        {
            string error = u.Password != old ? Constants.PasswordNotUpdatedErrorMessage
                : (password ?? "").Length < 6 ? Constants.MinLengthPasswordErrorMessage
                : password == old ? Constants.OldandNewSamePassowordErrorMessage
                : null;
            if (error == null)
            {
                u.Password = password;
            }
            return error;
        }
    }
}
