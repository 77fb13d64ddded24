/*
 * Declares an empty exception deriving from Errors.AppError, so handlers that catch AppError also
 * catch it.
 */
namespace Validation 
{ 
    class ValidationError : Errors.AppError 
    { 
    } 
}
