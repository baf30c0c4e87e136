/*
 * Declares delegate types for System.Net.Mail message building, HttpClient request and response
 * access, and culture, comparer and encoding lookups. A leading object parameter takes the
 * message, collection, client, response or content being acted on.
 */
using System;
using System.Net.Mail;

namespace CrossCutting.Firma
{
    internal delegate MailAddressCollection MailAddressCollectionGetter1(object message);
    internal delegate MailAddressCollection MailAddressCollectionGetter2(object message);
    internal delegate void MailAddressAdder(object collection, MailAddress address);
    internal delegate Attachment AttachmentFactory(string fileName);
    internal delegate AttachmentCollection AttachmentsGetter(object message);
    internal delegate MailAddress MailAddressWithNameFactory(string address, string displayName);
    internal delegate MailAddress MailAddressFactory(string address);
    internal delegate System.Net.NetworkCredential CredentialFactory(string userName, string password);
    /// <summary>
    /// NetworkCredential implements ICredentialsByHost, so the result of CredentialFactory can be
    /// passed here directly.
    /// </summary>
    internal delegate void CredentialsSetter(object client, System.Net.ICredentialsByHost credentials);

    internal delegate System.Net.Http.Headers.HttpResponseHeaders ResponseHeadersGetter(object response);
    internal delegate System.Net.Http.HttpContent ContentGetter(object message);
    /// <summary>
    /// StringContent puts the encoding's charset into the Content-Type header. Its media type
    /// defaults to text/plain.
    /// </summary>
    internal delegate System.Net.Http.StringContent StringContentFactory(string content, System.Text.Encoding encoding);
    /// <summary>
    /// A relative requestUri is resolved against HttpClient.BaseAddress when the request is sent.
    /// </summary>
    internal delegate System.Net.Http.HttpRequestMessage RequestFactory(System.Net.Http.HttpMethod method, string requestUri);
    internal delegate System.Net.Http.Headers.HttpContentHeaders ContentHeadersGetter(object content);
    internal delegate bool HttpMethodComparer(System.Net.Http.HttpMethod first, System.Net.Http.HttpMethod second);
    internal delegate System.Net.Http.HttpClient HttpClientCreator();

    internal delegate System.Globalization.CultureInfo CultureGetter();
    internal delegate System.StringComparer StringComparerGetter();
    internal delegate System.Text.Encoding EncodingGetter();
}
