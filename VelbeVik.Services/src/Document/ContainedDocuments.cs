namespace VelbeVik.Services.Document
{
    using System;

    /// <summary>
    /// Flag values must stay powers of two so they combine. None is 1, not 0, so a combination can
    /// contain None; test it with HasFlag like the other flags.
    /// </summary>
    [Flags]
    public enum ContainedDocuments
    {
        None        = 1,
        Catalogues  = 2,
        Brochures   = 4,
        Videos      = 8,
        CaseStudies = 16,
        MoreRest    = 32,
        Internal    = 64,

        // We need to add the new ones at the end to not break old values in user settings.
    }
}
