/*
 * Wraps a REST API for user accounts, orders, payments, table bookings, feedback and notifications
 * in async methods. All of them share one injected HTTP client and an analytics sink. Most methods
 * format a relative path from ids, serialize a body with Newtonsoft.Json when there is one, send
 * it by GET or POST, and read the reply as a GenericJSONResponse envelope whose IsSuccess flag
 * decides the outcome. Failure handling differs by method: some throw ApplicationException
 * carrying the server's ErrorMessage, some throw ServerException when ErrorCode is positive, and
 * others return false, null, -1, an empty string or an empty list. Sign-in and sign-up write the
 * returned profile and Token back onto the User instance the caller passed in.
 */
using IxvoMex.Model;
using IxvoMex.Model.Exceptions;
using IxvoMex.Model.Interfaces;
using System;
using System.Collections.Generic;
using System.Resources;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace IxvoMex.Service
{
    /// <summary>
    /// Holds no state beyond the two injected dependencies; no result, token or profile is cached
    /// between calls, so every method reaches the server afresh.
    /// </summary>
    public class UserServices
    {
        /// <summary>
        /// Carries every request in this class. Each path handed to it is relative and begins with
        /// "/api/", and an optional third string argument carries a request id for booking and
        /// order calls.
        /// </summary>
        private readonly IHttpClient _httpClient;
        /// <summary>
        /// Touched only inside catch blocks. It records the exception with a class label and an
        /// operation label before the method returns false.
        /// </summary>
        private readonly IAppAnalytics _appAnalytics;

        /// <summary>
        /// Stores both dependencies exactly as given, with no null checks, and performs no I/O.
        /// </summary>
        public UserServices(IHttpClient httpClient, IAppAnalytics appAnalytics)
        {
            this._httpClient = httpClient;
            this._appAnalytics = appAnalytics;
        }

        /// <summary>
        /// Posts the whole User as the JSON body. On a successful envelope it copies seven fields
        /// from the server's User onto the same instance passed in, mutating the caller's object,
        /// and returns true. It never returns false: a failed envelope throws ApplicationException
        /// with the server's message.
        /// </summary>
        public async Task<bool> AuthenticateUser(User user)
        {
            var signInUri = "/api/User/AuthV2";
            var signInPayload = JsonConvert.SerializeObject(user);
            var signInResponse = await this._httpClient.MakePostRequestAsync(signInUri, signInPayload);
            var signInResult = JsonConvert.DeserializeObject<GenericJSONResponse<User>>(signInResponse);

            if (signInResult.IsSuccess)
            {
                // Only these seven fields are overwritten; any other property keeps the value the
                // caller set before the call.
                user.FName = signInResult.Result.FName;
                user.MobileNumber = signInResult.Result.MobileNumber;
                user.LName = signInResult.Result.LName;
                user.Id = signInResult.Result.Id;
                user.EmailId = signInResult.Result.EmailId;
                user.Token = signInResult.Result.Token;
                user.MobileVerified = signInResult.Result.MobileVerified;
                return true;
            }
            // Reached only when IsSuccess is false. ErrorCode is not inspected here, unlike
            // SignUp, which separates coded server errors.
            throw new ApplicationException(signInResult.ErrorMessage);
        }

        /// <summary>
        /// Follows AuthenticateUser's pattern against the registration path: it copies the same
        /// seven fields back onto newUser, then returns the server-assigned Id rather than a bool.
        /// </summary>
        public async Task<int> SignUp(User newUser)
        {
            var signUpUri = "/api/User/RegisterV2";
            var signUpPayload = JsonConvert.SerializeObject(newUser);
            var signUpResponse = await this._httpClient.MakePostRequestAsync(signUpUri, signUpPayload);
            var signUpResult = JsonConvert.DeserializeObject<GenericJSONResponse<User>>(signUpResponse);
            if (signUpResult.IsSuccess)
            {
                newUser.FName = signUpResult.Result.FName;
                newUser.MobileNumber = signUpResult.Result.MobileNumber;
                newUser.LName = signUpResult.Result.LName;
                newUser.Id = signUpResult.Result.Id;
                newUser.EmailId = signUpResult.Result.EmailId;
                newUser.Token = signUpResult.Result.Token;
                newUser.MobileVerified = signUpResult.Result.MobileVerified;
                // The Id returned is the same value just written into newUser.Id, so callers can
                // use either.
                return signUpResult.Result.Id;
            }
            else
            {
                // A positive code, say 3, becomes ServerException(message, 3), which lets callers
                // branch on the number. A code of zero or below falls back to a plain
                // ApplicationException with the message only.
                if (signUpResult.ErrorCode > 0)
                {
                    throw new ServerException(signUpResult.ErrorMessage, signUpResult.ErrorCode);
                }
                else
                {
                    throw new ApplicationException(signUpResult.ErrorMessage);
                }
            }
        }



        /// <summary>
        /// Builds the path from id, so id 42 gives "/api/User/42/MyProfile". A failed envelope does
        /// not throw and does not return null; it returns the freshly constructed empty User, so
        /// callers must look at its fields to detect failure.
        /// </summary>
        public async Task<User> MyProfile(int id)
        {
            var userDetail = new User();
            var myProfileUri = string.Format("/api/User/{0}/MyProfile", id);
            var myProfileResponse = await this._httpClient.MakeGetRequestAsync(myProfileUri);
            var myProfileResult = JsonConvert.DeserializeObject<GenericJSONResponse<User>>(myProfileResponse);
            if (myProfileResult.IsSuccess)
            {
                // The server's instance replaces the placeholder outright; no fields are merged
                // into it.
                userDetail = myProfileResult.Result;
            }
            return userDetail;
        }

        /// <summary>
        /// The account in the path comes from the id argument, not from updatedProfile.Id, so the
        /// two can differ. The server's bool is returned only on success, and any failure collapses
        /// to false with the message dropped.
        /// </summary>
        public async Task<bool> UpdateMyProfile(User updatedProfile, int id)
        {
            var updateMyProfileUri = string.Format("/api/User/{0}/UpdateProfileV2", id);
            var updateMyProfilePayload = JsonConvert.SerializeObject(updatedProfile);
            var updateMyProfileResponse = await _httpClient.MakePostRequestAsync(updateMyProfileUri, updateMyProfilePayload);
            var updateMyProfileResult = JsonConvert.DeserializeObject<GenericJSONResponse<Boolean>>(updateMyProfileResponse);
            return updateMyProfileResult.IsSuccess ? updateMyProfileResult.Result : false;
        }

        /// <summary>
        /// Posts the user details to the send-password path. Unlike ResetPassword, a failed
        /// envelope throws ApplicationException with the server's message instead of returning
        /// false.
        /// </summary>
        public async Task<Boolean> GetPassword(User userDetail)
        {
            // With no placeholders and no arguments, string.Format returns the literal unchanged;
            // the same holds in ResetPassword and GetUnAuthToken.
            var getPasswordUri = string.Format("/api/User/SendPassword");
            var getPasswordPayload = JsonConvert.SerializeObject(userDetail);
            var getPasswordResponse = await _httpClient.MakePostRequestAsync(getPasswordUri, getPasswordPayload);
            var getPasswordResult = JsonConvert.DeserializeObject<GenericJSONResponse<Boolean>>(getPasswordResponse);
            if (getPasswordResult.IsSuccess)
            {
                return getPasswordResult.Result;
            }
            throw new ApplicationException(getPasswordResult.ErrorMessage);
        }

        /// <summary>
        /// The path id is read from userDetail.Id, so Id must be set before calling; with Id 0 the
        /// request goes to "/api/User/0/UpdateMobileNumber". The whole object is posted as the
        /// body. Failure yields false.
        /// </summary>
        public async Task<bool> SendMobileVerificationCode(User userDetail)
        {
            var updateMobileNumberUri = string.Format("/api/User/{0}/UpdateMobileNumber", userDetail.Id);
            var updateMobilePayload = JsonConvert.SerializeObject(userDetail);
            var updateMobileResponse = await this._httpClient.MakePostRequestAsync(updateMobileNumberUri, updateMobilePayload);
            var updateMobileResult = JsonConvert.DeserializeObject<GenericJSONResponse<bool>>(updateMobileResponse);
            return updateMobileResult.IsSuccess ? updateMobileResult.Result : false; ;
        }

        /// <summary>
        /// Mirrors SendMobileVerificationCode against the VerifyMobileNumber path, with the same
        /// dependence on userDetail.Id and the same false-on-failure result.
        /// </summary>
        public async Task<bool> VerifyMobileUpdateCode(User userDetail)
        {
            var verifyMobileNumberUri = string.Format("/api/User/{0}/VerifyMobileNumber", userDetail.Id);
            var verifyMobilePayload = JsonConvert.SerializeObject(userDetail);
            var verifyMobileResponse = await this._httpClient.MakePostRequestAsync(verifyMobileNumberUri, verifyMobilePayload);
            var verifyMobileResult = JsonConvert.DeserializeObject<GenericJSONResponse<bool>>(verifyMobileResponse);
            return verifyMobileResult.IsSuccess ? verifyMobileResult.Result : false; ;
        }

        /// <summary>
        /// Both path ids come from the rating itself, so OrderId 15 and UserId 7 give
        /// "/api/order/15/user/7/rateitem". A failed envelope returns false quietly, while an
        /// exception raised inside the try is tracked and also becomes false.
        /// </summary>
        public async Task<bool> RateMenuItem(Rating rating)
        {
            try
            {
                var rateMenuItemUri = string.Format("/api/order/{0}/user/{1}/rateitem", rating.OrderId, rating.UserId);
                var rateMenuItemPayload = JsonConvert.SerializeObject(rating);
                var rateMenuItemResponse = await this._httpClient.MakePostRequestAsync(rateMenuItemUri, rateMenuItemPayload);
                var rateMenuItemResult = JsonConvert.DeserializeObject<GenericJSONResponse<bool>>(rateMenuItemResponse);
                if (rateMenuItemResult.IsSuccess)
                {
                    return rateMenuItemResult.Result;
                }
                return false;
            }
            catch (Exception ex)
            {
                // The labels are the class label "UserService" and this method's name, so reports
                // from each wrapped method can be told apart.
                this._appAnalytics.TrackException(ex, "UserService", "RateMenuItem");
                return false;
            }
        }

        /// <summary>
        /// Same shape as RateMenuItem, posting to the updaterating path for the same order and
        /// user. A server-reported failure and a thrown exception both yield false, and only the
        /// exception is tracked.
        /// </summary>
        public async Task<bool> UpdateMenuItemRating(Rating newRating)
        {
            try
            {
                var updateMenuItemExperienceUri = string.Format("/api/order/{0}/user/{1}/updaterating", newRating.OrderId, newRating.UserId);
                var updateMenuItemPayload = JsonConvert.SerializeObject(newRating);
                var udpateMenuItemResponse = await this._httpClient.MakePostRequestAsync(updateMenuItemExperienceUri, updateMenuItemPayload);
                var updateMenuItemResult = JsonConvert.DeserializeObject<GenericJSONResponse<bool>>(udpateMenuItemResponse);
                if (updateMenuItemResult.IsSuccess)
                {
                    return updateMenuItemResult.Result;
                }
                return false;
            }
            catch (Exception ex)
            {
                this._appAnalytics.TrackException(ex, "UserService", "UpdateMenuItemRating");
                return false;
            }
        }

        /// <summary>
        /// Unlike GetPassword, a failed envelope yields false and the server's ErrorMessage is
        /// discarded.
        /// </summary>
        public async Task<Boolean> ResetPassword(User userDetail)
        {
            var resetPasswordUri = string.Format("/api/User/ResetPassword");
            var resetPasswordPayload = JsonConvert.SerializeObject(userDetail);
            var resetPasswordResponse = await _httpClient.MakePostRequestAsync(resetPasswordUri, resetPasswordPayload);
            var resetPasswordResult = JsonConvert.DeserializeObject<GenericJSONResponse<Boolean>>(resetPasswordResponse);
            return resetPasswordResult.IsSuccess ? resetPasswordResult.Result : false;
        }

        /// <summary>
        /// The path id comes from the id argument. The User object serves only as the body, so its
        /// own Id does not select the account.
        /// </summary>
        public async Task<bool> UpdatePassword(User updatedPassword, int id)
        {
            var updatePasswordUri = string.Format("/api/User/{0}/UpdatePassword", id);
            var UpdatePasswordPayload = JsonConvert.SerializeObject(updatedPassword);
            var updatePasswordResponse = await this._httpClient.MakePostRequestAsync(updatePasswordUri, UpdatePasswordPayload);
            var updatePasswordResult = JsonConvert.DeserializeObject<GenericJSONResponse<bool>>(updatePasswordResponse);
            return updatePasswordResult.IsSuccess ? updatePasswordResult.Result : false;
        }


        /// <summary>
        /// Posts with no body and reads the reply as a flat string-to-string dictionary rather than
        /// a GenericJSONResponse envelope. It returns the "Result" entry when "S" equals "Success"
        /// exactly, by case-sensitive ordinal comparison, and an empty string otherwise.
        /// </summary>
        public async Task<string> GetUnAuthToken()
        {
            var genTokenUri = string.Format("/api/User/NoAuthV2");
            var genTokenResponse = await this._httpClient.MakePostRequestAsync(genTokenUri);
            var genTokenResult = JsonConvert.DeserializeObject<Dictionary<string, string>>(genTokenResponse);
            // The dictionary indexer throws KeyNotFoundException when the reply has no "S" key,
            // and likewise for "Result" once "S" matched. Such exceptions reach the caller, since
            // nothing here catches them.
            if (genTokenResult["S"] == "Success")
            {
                return genTokenResult["Result"];
            }

            return string.Empty;
        }


        /// <summary>
        /// userId 7 and orderId 15 give "/api/User/7/Orders/GetFinalBill/15", with the plural
        /// "Orders" segment. A failed envelope throws ApplicationException with the server's
        /// message.
        /// </summary>
        public async Task<FinalBill> GetFinalBill(int userId, int orderId)
        {
            var finalbillUri = string.Format("/api/User/{0}/Orders/GetFinalBill/{1}", userId, orderId);
            var finalBillResponse = await this._httpClient.MakeGetRequestAsync(finalbillUri);
            var finalBillResult = JsonConvert.DeserializeObject<GenericJSONResponse<FinalBill>>(finalBillResponse);
            if (finalBillResult.IsSuccess)
            {
                return finalBillResult.Result;
            }
            throw new ApplicationException(finalBillResult.ErrorMessage);
        }

        /// <summary>
        /// The body is an anonymous object rather than a model type. It serializes as
        /// {"RID":0,"PayloadExtra":{"TID":"..."}} with the transaction id nested under the TID key
        /// and RID fixed at 0. Failure yields false.
        /// </summary>
        public async Task<Boolean> StartPaymentProcess(int orderId, string transactionId)
        {
            var startPaymentProcessUri = string.Format("/api/Orders/UpdatePaymentStatus/{0}", orderId);
            var tidPayload = new Dictionary<string, object>
            {
                { "TID", transactionId }
            };
            // Json.NET writes anonymous-type properties in declaration order, so RID precedes
            // PayloadExtra. A null transactionId is written as "TID":null.
            var fianlPayload = new { RID=0,PayloadExtra = tidPayload };
            var startPaymentProcessPayload = JsonConvert.SerializeObject(fianlPayload);
            var startPaymentProcessResponse = await this._httpClient.MakePostRequestAsync(startPaymentProcessUri, startPaymentProcessPayload);
            var startPaymentProcessResult = JsonConvert.DeserializeObject<GenericJSONResponse<Boolean>>(startPaymentProcessResponse);
            return startPaymentProcessResult.IsSuccess ? startPaymentProcessResult.Result : false;
        }

        /// <summary>
        /// Extends StartPaymentProcess with the on-screen amount and a double result. For
        /// onScreenAmount 250.5 and transactionId "T1", the body is
        /// {"OnScreenPayment":250.5,"RID":0,"PayloadExtra":{"TID":"T1"}}, posted to the V2 path for
        /// the order.
        /// </summary>
        public async Task<double> StartPaymentProcessV2(int orderId, string transactionId, double onScreenAmount)
        {
            var startPaymentProcessUriV2 = string.Format("/api/Orders/UpdatePaymentStatusV2/{0}", orderId);
            var tidPayload = new Dictionary<string, object>
            {
                { "TID", transactionId }
            };
            var fianlPayload = new { OnScreenPayment = onScreenAmount,RID =0, PayloadExtra = tidPayload };
            var startPaymentProcessPayloadV2 = JsonConvert.SerializeObject(fianlPayload);
            var startPaymentProcessResponseV2 = await _httpClient.MakePostRequestAsync(startPaymentProcessUriV2, startPaymentProcessPayloadV2);
            var startPaymentProcessResultV2 = JsonConvert.DeserializeObject<GenericJSONResponse<double>>(startPaymentProcessResponseV2);
            // The result type is a plain double with no other failure channel, so -1 stands for a
            // failed envelope.
            return startPaymentProcessResultV2.IsSuccess ? startPaymentProcessResultV2.Result : -1;
        }

        /// <summary>
        /// POST with no body: only the order id in the path identifies the order. A failed envelope
        /// yields false.
        /// </summary>
        public async Task<Boolean> PaymentCompleted(int orderId)
        {
            var paymentCompleteUri = string.Format("/api/Orders/paid/{0}", orderId);
            var paymentCompleteResponse = await this._httpClient.MakePostRequestAsync(paymentCompleteUri);
            var paymentCompleteResult = JsonConvert.DeserializeObject<GenericJSONResponse<Boolean>>(paymentCompleteResponse);
            return paymentCompleteResult.IsSuccess ? paymentCompleteResult.Result : false;
        }

        /// <summary>
        /// Takes orderId before userId, but the path places userId first. byCard only swaps the
        /// last segment: userId 7, orderId 15 and true give "/api/User/7/Order/paybycard/15", while
        /// false gives ".../paybycash/15".
        /// </summary>
        public async Task<Boolean> BillRequest(int orderId, int userId, bool byCard)
        {
            var billRequestUri = byCard ? 
                string.Format("/api/User/{0}/Order/paybycard/{1}", userId, orderId) :
                string.Format("/api/User/{0}/Order/paybycash/{1}", userId, orderId);
            var billRequestResponse = await this._httpClient.MakePostRequestAsync(billRequestUri);
            var billRequestResult = JsonConvert.DeserializeObject<GenericJSONResponse<Boolean>>(billRequestResponse);
            return billRequestResult.IsSuccess ? billRequestResult.Result : false;
        }

        /// <summary>
        /// Serializes the dictionary as a flat JSON object of string pairs and returns the string
        /// the server computes from it. A failed envelope throws ApplicationException.
        /// </summary>
        public async Task<String> GetPayUMoneyHash(int orderId, int userId, Dictionary<string, string> payload)
        {
            var getPayUMoneyHashUri = string.Format("/api/User/{0}/Orders/payumoneyhash/{1}", userId, orderId);
            var payloadJson = JsonConvert.SerializeObject(payload);
            var getPayUMoneyHashResponse = await this._httpClient.MakePostRequestAsync(getPayUMoneyHashUri, payloadJson);
            var getPayUMoneyHashResult = JsonConvert.DeserializeObject<GenericJSONResponse<String>>(getPayUMoneyHashResponse);
            if (getPayUMoneyHashResult.IsSuccess)
            {
                return getPayUMoneyHashResult.Result;
            }
            throw new ApplicationException(getPayUMoneyHashResult.ErrorMessage);
        }

        /// <summary>
        /// The second path segment is a string placed into the path as is, with no escaping, so it
        /// must already be path-safe. Characters such as "/" or "?" would alter the path. A failed
        /// envelope throws ApplicationException.
        /// </summary>
        public async Task<String> GetPaytmPostData(string orderIdWithRandomness, int userId)
        {
            var getPaytmPostDataUri = string.Format("/api/User/{0}/Orders/paytmpayload/{1}", userId, orderIdWithRandomness);
            var getPaytmPostDataResponse = await this._httpClient.MakeGetRequestAsync(getPaytmPostDataUri);
            var getPaytmPostDataResult = JsonConvert
                .DeserializeObject<GenericJSONResponse<String>>(getPaytmPostDataResponse);
            if (getPaytmPostDataResult.IsSuccess)
            {
                return getPaytmPostDataResult.Result;
            }
            throw new ApplicationException(getPaytmPostDataResult.ErrorMessage);
        }

        /// <summary>
        /// The argument order is orderId, status, userId, but the path is userId, orderId, status:
        /// 7, 15 and "Open" give "/api/User/7/Order/15/Status/Open". Returns null on failure,
        /// whereas GetRunningOrderSummary calls the same path and throws.
        /// </summary>
        public async Task<OrderDetail> GetOrderSummary(int orderId, string status, int userId)
        {
            var getOrderSummaryUri = string.Format("/api/User/{0}/Order/{1}/Status/{2}", userId, orderId, status);
            var getOrderSummaryResponse = await this._httpClient.MakeGetRequestAsync(getOrderSummaryUri);
            var getOrderSummaryResult = JsonConvert.DeserializeObject<GenericJSONResponse<OrderDetail>>(getOrderSummaryResponse);
            if (getOrderSummaryResult.IsSuccess)
            {
                return getOrderSummaryResult.Result;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The first argument fills the user segment, so id 7 and orderId 15 give
        /// "/api/User/7/Order/15". Returns null on failure.
        /// </summary>
        public async Task<OrderDetail> GetOrderDetail(int id, int orderId)
        {
            var getOrderDetailUri = string.Format("/api/User/{0}/Order/{1}", id, orderId);
            var getOrderDetailResponse = await this._httpClient.MakeGetRequestAsync(getOrderDetailUri);
            var getOrderDetailResult = JsonConvert.DeserializeObject<GenericJSONResponse<OrderDetail>>(getOrderDetailResponse);
            if (getOrderDetailResult.IsSuccess)
            {
                return getOrderDetailResult.Result;
            }
            return null;
        }

        /// <summary>
        /// Uses lowercase "user" and "restaurant" segments, unlike most paths here. Returns null on
        /// a failed envelope.
        /// </summary>
        public async Task<UserAppRestaurantHomeViewData> GetRestaurantHomeViewData(int userId, int restaurantId)
        {
            var restaurantHomeUri = string.Format("/api/user/{0}/restaurant/{1}/RestaurantHomeViewData", userId, restaurantId);
            var restaurantHomeResponse = await this._httpClient.MakeGetRequestAsync(restaurantHomeUri);
            var restaurantHomeResult = JsonConvert.DeserializeObject<GenericJSONResponse<UserAppRestaurantHomeViewData>>(restaurantHomeResponse);
            if (restaurantHomeResult.IsSuccess)
            {
                return restaurantHomeResult.Result;
            }
            return null;
        }


        /// <summary>
        /// Returns null, not an empty list, on failure, unlike GetOrderStats and
        /// GetTableBookingStatuses, so callers must null-check before iterating.
        /// </summary>
        public async Task<List<FeedbackQA>> GetAppFeedbackForm(int userId, int restaurantId, int orderId)
        {
            var getFormUri = string.Format("/api/User/{0}/Restaurant/{1}/Order/{2}/AppFeedback/GetForm", userId, restaurantId, orderId);
            var getFormResponse = await this._httpClient.MakeGetRequestAsync(getFormUri);
            var getFormResult = JsonConvert.DeserializeObject<GenericJSONResponse<List<FeedbackQA>>>(getFormResponse);
            if (getFormResult.IsSuccess)
            {
                return getFormResult.Result;
            }
            return null;
        }

        /// <summary>
        /// The user segment comes from sheet.UserId, while restaurant and order come from the
        /// arguments. A sheet with UserId 0 therefore posts to "/api/User/0/...". Failure yields
        /// false.
        /// </summary>
        public async Task<bool> SaveAppFeedback(AppFeedbackAnswerSheet sheet, int restaurantId, int orderId)
        {
            var saveFormUri = string.Format("/api/User/{0}/Restaurant/{1}/Order/{2}/AppFeedback", sheet.UserId, restaurantId, orderId);
            var payload = JsonConvert.SerializeObject(sheet);
            var saveFormResponse = await this._httpClient.MakePostRequestAsync(saveFormUri, payload);
            var saveFormResult = JsonConvert.DeserializeObject<GenericJSONResponse<Boolean>>(saveFormResponse);
            return saveFormResult.IsSuccess ? saveFormResult.Result : false;
        }

        /// <summary>
        /// Passes requestId to the POST as a third argument, using the Guid's default hyphenated
        /// 36-character string form. Failures split like SignUp's: a positive ErrorCode throws
        /// ServerException, anything else throws ApplicationException.
        /// </summary>
        public async Task<BookingResult> BookATable(int userId, int restaurantId, TableBooking tableBookingDetail, Guid requestId)
        {
            var placeOrderUri = string.Format("/api/tablebooking/User/{0}/Book/{1}", userId, restaurantId);
            var bookingPayload = JsonConvert.SerializeObject(tableBookingDetail);
            var placeOrderResponse = await this._httpClient.MakePostRequestAsync(placeOrderUri, bookingPayload,requestId.ToString());
            var placeOrderResult = JsonConvert.DeserializeObject<GenericJSONResponse<BookingResult>>(placeOrderResponse);
            if (placeOrderResult.IsSuccess)
            {
                return placeOrderResult.Result;
            }
            else
            {
                if (placeOrderResult.ErrorCode > 0)
                {
                    throw new ServerException(placeOrderResult.ErrorMessage, placeOrderResult.ErrorCode);
                }
                else
                {
                    throw new ApplicationException(placeOrderResult.ErrorMessage);
                }
            }            
        }

        /// <summary>
        /// Same request and failure shape as BookATable, against the restaurant's PlaceOrder path,
        /// including the request id sent as its string form. The order detail is posted as the
        /// body.
        /// </summary>
        public async Task<PlaceOrderResult> PlaceOrder(int userId, int restaurantId, PlaceOrder orderDetail, Guid requestId)
        {
            var placeOrderUri = string.Format("/api/User/{0}/Restaurant/{1}/PlaceOrder", userId, restaurantId);
            var bookingPayload = JsonConvert.SerializeObject(orderDetail);
            var placeOrderResponse = await this._httpClient.MakePostRequestAsync(placeOrderUri, bookingPayload, requestId.ToString());
            var placeOrderResult = JsonConvert.DeserializeObject<GenericJSONResponse<PlaceOrderResult>>(placeOrderResponse);
            if (placeOrderResult.IsSuccess)
            {
                return placeOrderResult.Result;
            }
            else
            {
                if (placeOrderResult.ErrorCode > 0)
                {
                    throw new ServerException(placeOrderResult.ErrorMessage, placeOrderResult.ErrorCode);
                }
                else
                {
                    throw new ApplicationException(placeOrderResult.ErrorMessage);
                }
            }
            
        }

        /// <summary>
        /// Returns true on any successful envelope without reading Result, so a success whose
        /// Result is false still yields true. A failed envelope throws ApplicationException with
        /// the server's message.
        /// </summary>
        public async Task<bool> ShareOrder(int userId, int restaurantId, PlaceOrder orderDetail)
        {
            var shareOrderUri = string.Format("/api/User/{0}/Restaurant/{1}/ShareOrder", userId, restaurantId);
            var orderPayload = JsonConvert.SerializeObject(orderDetail);
            var shareOrderResponse = await this._httpClient.MakePostRequestAsync(shareOrderUri, orderPayload);
            var shareOrderResult = JsonConvert.DeserializeObject<GenericJSONResponse<bool>>(shareOrderResponse);
            if (shareOrderResult.IsSuccess)
            {
                return true;
            }
            else
            {
                throw new ApplicationException(shareOrderResult.ErrorMessage);
            }
		}

        /// <summary>
        /// Matches PlaceOrder with the order id added as the last segment: userId 7, restaurantId 3
        /// and orderId 15 give "/api/User/7/Restaurant/3/Update/15". It returns the same
        /// PlaceOrderResult type and uses the same split between ServerException and
        /// ApplicationException.
        /// </summary>
        public async Task<PlaceOrderResult> UpdateOrder(int userId, int restaurantId, int orderId, UpdateOrderObject orderDetail, Guid requestId)
        {
            var updateOrderUri = string.Format("/api/User/{0}/Restaurant/{1}/Update/{2}", userId, restaurantId,orderId);
            var orderPayload = JsonConvert.SerializeObject(orderDetail);
            var updateOrderResponse = await this._httpClient.MakePostRequestAsync(updateOrderUri, orderPayload, requestId.ToString());
            var updateOrderResult = JsonConvert.DeserializeObject<GenericJSONResponse<PlaceOrderResult>>(updateOrderResponse);
            if (updateOrderResult.IsSuccess)
            {
                return updateOrderResult.Result;
            }
            else
            {
                if (updateOrderResult.ErrorCode > 0)
                {
                    throw new ServerException(updateOrderResult.ErrorMessage, updateOrderResult.ErrorCode);
                }
                else
                {
                    throw new ApplicationException(updateOrderResult.ErrorMessage);
                }
            }
            
        }

        /// <summary>
        /// GET with the promocode as the last path segment, inserted without escaping, so a code
        /// containing "/" changes the path. A failed envelope throws ApplicationException rather
        /// than returning an invalid result.
        /// </summary>
        public async Task<PromocodeValidity> CheckOrderPromocodeValidity(int userId, int restaurantId, string promocode)
        {
            var postCodeUri = string.Format("/api/User/{0}/Restaurant/{1}/Order/CheckPromocodeValidity/{2}", userId, restaurantId, promocode);
            var postCodeResponse = await this._httpClient.MakeGetRequestAsync(postCodeUri);
            var postCodeResult = JsonConvert.DeserializeObject<GenericJSONResponse<PromocodeValidity>>(postCodeResponse);
            if (postCodeResult.IsSuccess)
            {
                return postCodeResult.Result;
            }
            else
            {
                throw new ApplicationException(postCodeResult.ErrorMessage);
            }
        }

        /// <summary>
        /// Unlike the order variant, this posts the booking details as the body alongside the code
        /// in the path, so the server can judge the code against the booking. A failed envelope
        /// throws ApplicationException.
        /// </summary>
        public async Task<PromocodeValidity> CheckTableBookingPromocodeValidity(int userId, int restaurantId, string promocode, TableBooking bookingDetail)
        {
            var postCodeUri = string.Format("/api/User/{0}/Restaurant/{1}/TableBooking/CheckPromocodeValidity/{2}", userId, restaurantId, promocode);
            var payload = JsonConvert.SerializeObject(bookingDetail);
            var postCodeResponse = await this._httpClient.MakePostRequestAsync(postCodeUri, payload);
            var postCodeResult = JsonConvert.DeserializeObject<GenericJSONResponse<PromocodeValidity>>(postCodeResponse);
            if (postCodeResult.IsSuccess)
            {
                return postCodeResult.Result;
            }
            else
            {
                throw new ApplicationException(postCodeResult.ErrorMessage);
            }
        }

        /// <summary>
        /// Requests the same path as GetOrderSummary but takes orderId and status in path order and
        /// throws ApplicationException on failure instead of returning null.
        /// </summary>
        public async Task<OrderDetail> GetRunningOrderSummary(int userId, int orderId, string status)
        {
            var getOrderSummaryUri = string.Format("/api/User/{0}/Order/{1}/Status/{2}", userId, orderId, status);
            var getOrderSummaryResponse = await this._httpClient.MakeGetRequestAsync(getOrderSummaryUri);
            var getOrderSummaryResult = JsonConvert.DeserializeObject<GenericJSONResponse<OrderDetail>>(getOrderSummaryResponse);
            if (getOrderSummaryResult.IsSuccess)
            {
                return getOrderSummaryResult.Result;
            }
            else
            {
                throw new ApplicationException(getOrderSummaryResult.ErrorMessage);
            }
        }

        /// <summary>
        /// Needs only the user id; the server decides which order counts as running. A failed
        /// envelope throws ApplicationException, so a user with no running order surfaces as an
        /// exception if the server reports it as failure.
        /// </summary>
        public async Task<OrderDetail> GetRunningOrder(int userId)
        {
            var getOrderSummaryUri = string.Format("/api/User/{0}/RunningOrder", userId);
            var getOrderSummaryResponse = await this._httpClient.MakeGetRequestAsync(getOrderSummaryUri);
            var getOrderSummaryResult = JsonConvert.DeserializeObject<GenericJSONResponse<OrderDetail>>(getOrderSummaryResponse);
            if (getOrderSummaryResult.IsSuccess)
            {
                return getOrderSummaryResult.Result;
            }
            else
            {
                throw new ApplicationException(getOrderSummaryResult.ErrorMessage);
            }
        }

        /// <summary>
        /// Same pattern as GetRunningOrder against the LatestCompletedOrder path, throwing on a
        /// failed envelope.
        /// </summary>
        public async Task<OrderDetail> GetMyLatestCompletedOrder(int userId)
        {
            var getOrderSummaryUri = string.Format("/api/User/{0}/LatestCompletedOrder", userId);
            var getOrderSummaryResponse = await this._httpClient.MakeGetRequestAsync(getOrderSummaryUri);
            var getOrderSummaryResult = JsonConvert.DeserializeObject<GenericJSONResponse<OrderDetail>>(getOrderSummaryResponse);
            if (getOrderSummaryResult.IsSuccess)
            {
                return getOrderSummaryResult.Result;
            }
            else
            {
                throw new ApplicationException(getOrderSummaryResult.ErrorMessage);
            }
        }

        /// <summary>
        /// Restaurant-scoped and lowercase: userId 7 and restaurantId 3 give
        /// "/api/user/7/restaurant/3/latestorder". A failed envelope throws ApplicationException.
        /// </summary>
        public async Task<OrderDetail> MyLatestOrder(int userId, int restaurantId)
        {
            var orderListUri = string.Format("/api/user/{0}/restaurant/{1}/latestorder", userId, restaurantId);
            var orderListResponse = await this._httpClient.MakeGetRequestAsync(orderListUri);
            var orderListResult = JsonConvert.DeserializeObject<GenericJSONResponse<OrderDetail>>(orderListResponse);
            if (orderListResult.IsSuccess)
            {
                return orderListResult.Result;
            }
            else
            {
                throw new ApplicationException(orderListResult.ErrorMessage);
            }
        }

        /// <summary>
        /// A failed envelope yields an empty list rather than null or an exception, so callers can
        /// iterate the result directly in that case.
        /// </summary>
        public async Task<List<OrderStatuses>> GetOrderStats(int userId)
        {
            var orderListUri = string.Format("/api/User/{0}/Orders/stats", userId);
            var orderListResponse = await this._httpClient.MakeGetRequestAsync(orderListUri);
            var orderListResult = JsonConvert.DeserializeObject<GenericJSONResponse<List<OrderStatuses>>>(orderListResponse);
            if (orderListResult.IsSuccess)
            {
                return orderListResult.Result;
            }
            else
            {
                return new List<OrderStatuses>();
            }
        }

        /// <summary>
        /// A failed envelope throws ApplicationException carrying the server's message.
        /// </summary>
        public async Task<List<PushNotificationTemplate>> GetNotifications(int userId)
        {
            var pushNotificationsUri = string.Format("/api/notification/user/{0}/push", userId);
            var pushNotificationsResponse = await this._httpClient.MakeGetRequestAsync(pushNotificationsUri);
            var pushNotificationsResult = JsonConvert.DeserializeObject<GenericJSONResponse<List<PushNotificationTemplate>>>(pushNotificationsResponse);
            if (pushNotificationsResult.IsSuccess)
            {
                return pushNotificationsResult.Result;
            }
            else
            {
                throw new ApplicationException(pushNotificationsResult.ErrorMessage);
            }
        }

        /// <summary>
        /// The only method that checks its input before any request: a userId of 0 or below returns
        /// null without touching the network, while a positive id the server rejects throws
        /// ApplicationException.
        /// </summary>
        public async Task<UserWalletAppViewV2> GetWalletData(int userId)
        {
            if (userId <= 0)
            {
                return null;
            }
            var walletUri = string.Format("/api/User/{0}/WalletV2", userId);
            var walletResponse = await this._httpClient.MakeGetRequestAsync(walletUri);
            var walletResult = JsonConvert.DeserializeObject<GenericJSONResponse<UserWalletAppViewV2>>(walletResponse);
            if (walletResult.IsSuccess)
            {
                return walletResult.Result;
            }
            else
            {
                throw new ApplicationException(walletResult.ErrorMessage);
            }
        }

        /// <summary>
        /// Both path ids are read from the feedback object. A failed envelope returns false
        /// quietly, while an exception inside the try is tracked under this method's name and also
        /// becomes false.
        /// </summary>
        public async Task<bool> CaptureWasItHelpfulFeedback(WasItHelpfulFeedback wasItHelpfulFeedback)
        {
            try
            {
                var wasItHelpfulUri = string.Format("/api/User/{0}/Restaurant/{1}/CaptureWasItHelpfulFeedback", wasItHelpfulFeedback.UserId, wasItHelpfulFeedback.RestaurantId);
                var wasItHelpfulPayload = JsonConvert.SerializeObject(wasItHelpfulFeedback);
                var wasItHelpfulResponse = await this._httpClient.MakePostRequestAsync(wasItHelpfulUri, wasItHelpfulPayload);
                var wasItHelpfulResult = JsonConvert.DeserializeObject<GenericJSONResponse<Boolean>>(wasItHelpfulResponse);
                if (wasItHelpfulResult.IsSuccess)
                {
                    return wasItHelpfulResult.Result;
                }
                return false;
            }
            catch(Exception ex)
            {
                this._appAnalytics.TrackException(ex, "UserService", "CaptureWasItHelpfulFeedback");
                return false;
            }
        }

        /// <summary>
        /// Wraps the token as AppId in an AppRegistration body. The result is the Ok flag of the
        /// returned RegisterAppResult rather than the envelope's Result itself.
        /// </summary>
        public async Task<bool> SendFCMRegistrationTokenToServer(int userId, string token)
        {
            try
            {
                var sendTokenUri = string.Format("/api/User/{0}/RegisterFCMId", userId);
                var tokenPayload = JsonConvert.SerializeObject(new AppRegistration { AppId = token });
                var sendTokenResponse = await this._httpClient.MakePostRequestAsync(sendTokenUri, tokenPayload);
                var sendTokenResult = JsonConvert.DeserializeObject<GenericJSONResponse<RegisterAppResult>>(sendTokenResponse);
                if (sendTokenResult.IsSuccess)
                {
                    // If a success envelope carries a null Result, reading Ok throws
                    // NullReferenceException, which the catch below records and turns into false.
                    return sendTokenResult.Result.Ok;
                }
                return false;
            }
            catch (Exception ex)
            {
                this._appAnalytics.TrackException(ex, "UserService", "SendFCMRegistrationTokenToServer");
                return false;
            }
        }

        /// <summary>
        /// Like GetOrderStats for bookings: a failed envelope yields an empty list.
        /// </summary>
        public async Task<List<BookingStatuses>> GetTableBookingStatuses(int userId)
        {
            var tableBookingStatsUri = string.Format("/api/User/{0}/tablebooking/stats", userId);
            var tableBookingStatsResponse = await this._httpClient.MakeGetRequestAsync(tableBookingStatsUri);
            var tableBookingStatsResult = JsonConvert.DeserializeObject<GenericJSONResponse<List<BookingStatuses>>>(tableBookingStatsResponse);
            if (tableBookingStatsResult.IsSuccess)
            {
                return tableBookingStatsResult.Result;
            }
            else
            {
                return new List<BookingStatuses>();
            }
        }

        /// <summary>
        /// POST with no body; both ids travel in the path, so userId 7 and bookingId 20 give
        /// "/api/User/7/tablebooking/cancel/20". Failure yields false.
        /// </summary>
        public async Task<Boolean> CancelMyTableBooking(int userId, int bookingId)
        {
            var cancelTableBookingUri = string.Format("/api/User/{0}/tablebooking/cancel/{1}", userId, bookingId);
            var cancelTableBookingResponse = await this._httpClient.MakePostRequestAsync(cancelTableBookingUri);
            var cancelTableBookingResult = JsonConvert.DeserializeObject<GenericJSONResponse<Boolean>>(cancelTableBookingResponse);
            return cancelTableBookingResult.IsSuccess ? cancelTableBookingResult.Result : false;
        }

        /// <summary>
        /// The status is appended by concatenation after the trailing slash: userId 3 and status
        /// "Upcoming" give "/api/User/3/tablebooking/Upcoming", while an empty status leaves the
        /// path ending in "/". A failed envelope yields an empty list.
        /// </summary>
        public async Task<List<TableBooking>> GetTableBookingHistroy(int userId, string status)
        {
            var tableBookingHIstroyUri = string.Format("/api/User/{0}/tablebooking/",userId) + status;
            var tableBookingHIstroyResponse = await this._httpClient.MakeGetRequestAsync(tableBookingHIstroyUri);
            var tableBookingHIstroyResult = JsonConvert.DeserializeObject<GenericJSONResponse<List<TableBooking>>>(tableBookingHIstroyResponse);
            if (tableBookingHIstroyResult.IsSuccess)
            {
                return tableBookingHIstroyResult.Result;
            }
            else
            {
                return new List<TableBooking>();
            }
        }

        /// <summary>
        /// Both path ids come from the sheet itself, so it must carry UserId and RestaurantId.
        /// Failure yields false.
        /// </summary>
        public async Task<bool> SendQuadaTraAppFeedback(IxvoMexFeedbackAnswerSheet sheet)
        {
            var sendQuadaTraAppFeedbackUri = string.Format("/api/User/{0}/Restaurant/{1}/QuadaTraAppFeedback", sheet.UserId, sheet.RestaurantId);
            var payload = JsonConvert.SerializeObject(sheet);
            var sendQuadaTraAppFeedbackResponse = await this._httpClient.MakePostRequestAsync(sendQuadaTraAppFeedbackUri, payload);
            var sendQuadaTraAppFeedbackResult = JsonConvert.DeserializeObject<GenericJSONResponse<Boolean>>(sendQuadaTraAppFeedbackResponse);
            return sendQuadaTraAppFeedbackResult.IsSuccess ? sendQuadaTraAppFeedbackResult.Result : false;
        }

        public async Task<bool> WriteToUs(int userId, string emailId, string topic, string message)
        {
            try
            {
                var writeToUsUri = string.Format("/api/User/{0}/WriteToUs", userId);
                var dataPayload = new
                {
                    EmailId = emailId,
                    Topic = topic,
                    Message = message
                };
                var writeToUsPayload = JsonConvert.SerializeObject(dataPayload);
                var writeToUserResponse = await this._httpClient.MakePostRequestAsync(writeToUsUri, writeToUsPayload);
                var writeToUsResult = JsonConvert.DeserializeObject<GenericJSONResponse<Boolean>>(writeToUserResponse);
                if (writeToUsResult.IsSuccess)
                {
                    return writeToUsResult.Result;
                }
            }
            catch (Exception ex)
            {
                // Uses the labels "WriteToUs" and "sendNow", not the "UserService" label the other
                // catch blocks pass.
                this._appAnalytics.TrackException(ex,"WriteToUs", "sendNow");
            }
            // Shared exit for a failed envelope and for a caught exception; only a successful
            // envelope returns early with the server's bool.
            return false;
        }
    }
}
