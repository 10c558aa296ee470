/*
 * Sends requests to the game client's local HTTPS API using the address and token held in
 * ClientData. Connect must run before either request method, because it creates the HttpClient
 * that every later request reuses. UsingApiEventHttpMessage builds and sends a single request, and
 * UsingApiEventJObject parses that response's body as a JSON object.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

class RiotClientManager  // 락파일의 포트와 토큰으로 롤 클라이언트의 로컬 API 호출
{
    private HttpClient client;

    public void Connect()
    {
        HttpClientHandler handler = new HttpClientHandler();
        handler.ServerCertificateCustomValidationCallback = (message, cert, chain, errors) => true;  // 클라이언트 인증서는 자체 서명
        client = new HttpClient(handler) { BaseAddress = new Uri(ClientData.ApiUrl) };
        // Basic authentication sends the base64 of "riot:" followed by the token, so the user name
        // is fixed and the token is the password.
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("riot:" + ClientData.Token)));
    }
    public async Task<HttpResponseMessage> UsingApiEventHttpMessage(string method, string url, object data = null)
    {
        // The method is uppercased so "Get" works. Trimming the leading slash keeps
        // "/lol-perks/v1/currentpage" relative to BaseAddress instead of replacing its path.
        HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method.ToUpper()), url.TrimStart('/'));
        if (data != null)
        {
            // ToString lets both a JObject and a prebuilt JSON string serve as the body.
            request.Content = new StringContent(data.ToString(), Encoding.UTF8, "application/json");
        }
        return await client.SendAsync(request).ConfigureAwait(false);
    }
    public async Task<JObject> UsingApiEventJObject(string method, string url, object data = null)
    {
        HttpResponseMessage response = await UsingApiEventHttpMessage(method, url, data).ConfigureAwait(false);
        // The status code is not checked, and an empty body or one that is not a JSON object makes
        // Parse throw.
        return JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
    }
}
