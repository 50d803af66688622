// Stand-in for the publisher SDK's user profile service (atlas.OnlineFramework.UserProfile): the
// privacy policy answer is COPPA-compliant from the age of 13.
namespace atlas.OnlineFramework
{
    public class PrivacyPolicyData
    {
        public string privacyPolicyRawAnswer;
        public int age;
    }

    public class UserProfile
    {
        public delegate void CallbackDelegate_GetPrivacyPolicy(int errorCode, PrivacyPolicyData responseData);
        public delegate void CallbackDelegate_SetGender(int errorCode);

        public static void GetPrivacyPolicy(string country, int age, GENDER gender, CallbackDelegate_GetPrivacyPolicy callback)
        {
            string compliant = age >= 13 ? "true" : "false";
            callback(0, new PrivacyPolicyData { age = age, privacyPolicyRawAnswer = "{\"COPPA\":{\"compliant\":" + compliant + "}}" });
        }
    }
}
