/*
 * Declares an empty application exception base; ValidationError derives from it, so catching
 * AppError also catches it.
 */
using System;

namespace Errors 
{ 
    class AppError : ApplicationException 
    { 
    } 
}
