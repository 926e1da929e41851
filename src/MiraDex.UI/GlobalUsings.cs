// ImplicitUsings is off for this project (it makes Timer ambiguous); these two are what the files assume.
global using System;
global using System.Collections.Generic;
