/*
 * Validation contracts: one that checks a whole object and one rule that checks a single value.
 */
namespace DorraNor.Validations
{
    public interface IValidate
    {
        bool Validate();
    }

    public interface IValidationRule<T>
    {
        string Error { get; set; }

        bool Validate(T value);
    }
}
