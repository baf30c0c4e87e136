/*
 * Declares delegate types for CMS signing, memory streams and file output, iTextSharp geometry and
 * signature appearance, reflection and runtime helpers, async method building, dynamic binding,
 * exception creation, byte-array access, and QR code rendering. A leading object parameter is the
 * receiver of the call. Ref parameters appear where the target is a mutable struct, which must not
 * be copied between calls.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;

namespace CrossCutting.Firma
{
    /// <summary>
    /// These three factories produce the inputs of CMS signing: the content, a signer bound to a
    /// certificate, and a SignedCms whose detached flag decides whether the content is embedded.
    /// </summary>
    internal delegate ContentInfo ContentInfoFactory(byte[] content);
    internal delegate CmsSigner CmsSignerFactory(SubjectIdentifierType identifierType, System.Security.Cryptography.X509Certificates.X509Certificate2 certificate);
    internal delegate SignedCms SignedCmsFactory(ContentInfo content, bool detached);
    /// <summary>
    /// The private key is returned as AsymmetricAlgorithm, so callers must cast it to RSA or ECDsa
    /// to use it for signing.
    /// </summary>
    internal delegate AsymmetricAlgorithm PrivateKeyGetter(object certificate);
    internal delegate MemoryStream MemoryStreamFromBytes(byte[] buffer);
    internal delegate MemoryStream MemoryStreamFactory();
    internal delegate void BytesWriter(string path, byte[] bytes);
    internal delegate void EncodedTextWriter(string path, string contents, System.Text.Encoding encoding);
    internal delegate DirectoryInfo DirectoryFactory(string path);
    internal delegate FileInfo FileInfoFactory(string path);
    internal delegate void StreamSaver(object instance, Stream stream);
    /// <summary>
    /// The flag chooses whether the save call closes the stream it wrote to, which decides if a
    /// MemoryStream is still readable afterwards.
    /// </summary>
    internal delegate void StreamSaverWithFlag(object instance, Stream stream, bool closeStream);
    internal delegate void BufferWriter(object stream, byte[] buffer, int offset, int count);
    /// <summary>
    /// An iTextSharp Rectangle takes left, bottom, right and top in PDF points, with the origin at
    /// the bottom-left. For example, (36, 36, 236, 86) is a box 200 points wide and 50 points high.
    /// </summary>
    internal delegate iTextSharp.text.Rectangle RectangleFactory(float left, float bottom, float right, float top);
    internal delegate iTextSharp.text.Font ITextFontFactory(iTextSharp.text.pdf.BaseFont baseFont, float size);
    internal delegate iTextSharp.text.pdf.BaseFont BaseFontFactory();
    /// <summary>
    /// In iTextSharp, SetVisibleSignature counts pages from 1, and the field name must not clash
    /// with an existing field.
    /// </summary>
    internal delegate void VisibleSignatureSetter(object appearance, iTextSharp.text.Rectangle rectangle, int page, string fieldName);
    internal delegate iTextSharp.text.pdf.parser.LineSegment LineSegmentTransformer(object segment, iTextSharp.text.pdf.parser.Matrix matrix);
    /// <summary>
    /// This is the parameter list of RuntimeHelpers.InitializeArray, which copies a field's static
    /// data into an array of matching size.
    /// </summary>
    internal delegate void ArrayInitializer(Array array, RuntimeFieldHandle field);
    internal delegate Type TypeFromHandle(RuntimeTypeHandle handle);
    internal delegate object InstanceFactory(Type type);
    internal delegate Type TypeGetter(object instance);
    internal delegate System.Reflection.AssemblyName AssemblyNameGetter(object assembly);
    internal delegate Version VersionGetter(object assemblyName);
    internal delegate AppDomain CurrentDomainGetter();
    internal delegate IntPtr NativeHandleGetter();
    internal delegate void ApartmentStateSetter(object thread, System.Threading.ApartmentState state);
    internal delegate void WindowStyleSetter(object startInfo, System.Diagnostics.ProcessWindowStyle style);
    /// <summary>
    /// AsyncTaskMethodBuilder is a mutable struct. BuilderTaskGetter and BuilderExceptionSetter
    /// take it by ref so they act on the caller's builder rather than on a copy whose Task would
    /// differ.
    /// </summary>
    internal delegate System.Runtime.CompilerServices.AsyncTaskMethodBuilder AsyncBuilderFactory();
    internal delegate System.Threading.Tasks.Task BuilderTaskGetter(ref System.Runtime.CompilerServices.AsyncTaskMethodBuilder builder);
    internal delegate void BuilderExceptionSetter(ref System.Runtime.CompilerServices.AsyncTaskMethodBuilder builder, Exception exception);
    /// <summary>
    /// These delegates create the argument info and binders that C# dynamic call sites use for
    /// conversions and binary operators.
    /// </summary>
    internal delegate Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo ArgumentInfoFactory(Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags flags, string name);
    internal delegate System.Runtime.CompilerServices.CallSiteBinder ConvertBinderFactory(Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags flags, Type type, Type context);
    internal delegate System.Runtime.CompilerServices.CallSiteBinder BinaryOperationBinderFactory(Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags flags, System.Linq.Expressions.ExpressionType operation, Type context, System.Collections.Generic.IEnumerable<Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo> arguments);
    internal delegate Guid GuidFactory();
    /// <summary>
    /// These factories build exceptions without throwing them, so the caller decides where to
    /// throw. InvalidOperationWithInnerFactory keeps the causing exception as InnerException.
    /// </summary>
    internal delegate ArgumentException ArgumentExceptionFactory(string message, string paramName);
    internal delegate FileNotFoundException FileNotFoundExceptionFactory(string message);
    internal delegate InvalidOperationException InvalidOperationWithInnerFactory(string message, Exception innerException);
    internal delegate InvalidOperationException InvalidOperationFactory(string message);
    internal delegate Exception ExceptionGetter(object instance);
    internal delegate byte[] ByteArrayFromString(object instance, string value);
    /// <summary>
    /// The count and flag follow the receiver. Only the shape is fixed here.
    /// </summary>
    internal delegate byte[] ByteArrayReader(object instance, int count, bool flag);
    internal delegate byte[] ByteArrayGetter1(object instance);
    internal delegate byte[] ByteArrayGetter2(object instance);
    /// <summary>
    /// This wraps QRCodeData in a PngByteQRCode, which renders the code as PNG bytes.
    /// </summary>
    internal delegate QRCoder.PngByteQRCode PngQrCodeFactory(QRCoder.QRCodeData data);
}
