/*
 * Names the kind of message template that the service keeps per product.
 */
namespace Telbeto.Postman.Abstraction
{
    public enum TemplateType
    {
        Verification,
        Welcome,
        PasswordReset
    }
}
