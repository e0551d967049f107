/*
 * Builds the miniature circuit breaker page model: an image on the left with a bottom overlay, and
 * one section holding a description, spacers of 50 and 20 around a headed rule, and a three-card
 * icon grid. Every text except none is a resource key resolved through Localize inside Prepare,
 * and each call returns a new graph. Prepare is the only virtual Prepare among these strategies,
 * so a subclass can substitute a different model for the same Key.
 */
using System.Collections.Generic;
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Image;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies.Global
{
    /// <summary>
    /// Inherits BusinessDataPreparationStrategyBase without calling its helpers, and implements
    /// IBusinessDataPreparationStrategy through Prepare.
    /// </summary>
    public class MiniatureBusinessDataPreparationStrategy : BusinessDataPreparationStrategyBase, IBusinessDataPreparationStrategy
    {
        /// <summary>
        /// A const, so referencing assemblies compile its value in and must be rebuilt if it
        /// changes.
        /// </summary>
        public const string Key = "ourBusinessMiniature";

        /// <summary>
        /// Virtual, so an override can return a different model entirely or call this one and
        /// adjust the result. Because a fresh graph is built per call, such changes do not leak
        /// into later calls.
        /// </summary>
        public virtual BusinessModel Prepare()
        {
            // The overlay sits at the Bottom while the image is aligned Left.
            return new BusinessModel
            {
                Title = "OurBusiness_MiniatureCircuitTitle".Localize(),
                Image = OfflineImageService.GetImagePathByConnectImageId("asset-OurBusiness7"),
                ImageAlignment = ImageAlignment.Left,
                ImageOverlayAlignment = ImageOverlayAlignment.Bottom,
                Sections = new[]
                {
                    new BusinessSection
                    {
                        // Display order: paragraph, 50 spacer, titled rule, 20 spacer, grid. The
                        // same sequence and gaps appear on the other single-grid pages.
                        Items = new List<BusinessItem>
                        {
                            new BusinessParagraphItem
                            {
                                // A single resource string, not built from several parts.
                                Paragraph = "OurBusiness_MiniatureCircuitDescription".Localize()
                            },
                            new BusinessEmptyItem
                            {
                                HeightRequest = 50
                            },
                            new BusinessTitleWithLineItem
                            {
                                Title = "OurBusiness_MiniatureCircuitBreaker".Localize()
                            },
                            new BusinessEmptyItem
                            {
                                HeightRequest = 20
                            },
                            new BusinessIconsGridItem
                            {
                                BusinessGridTextItems = new[]
                                {
                                    new BusinessGridElementModel
                                    {
                                        // A three-label card with the flagged label in the middle,
                                        // so the stressed figure sits between a leading and a
                                        // trailing caption. Inserting or removing a label shifts
                                        // that middle position.
                                        Icon = SvgImageProvider.OurBusinessCircuitbreaker,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // A plain lead-in caption: neither flag is set.
                                                Text = "OurBusiness_CircuitBreakerMoreThan".Localize()
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_CircuitBreakerOneBillion".Localize(),
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_CircuitBreakerManufactured".Localize()
                                            },
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessPower,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // A two-label card: caption first, flagged value
                                                // second.
                                                Text = "OurBusiness_CircuitBreakerPowerCutOff".Localize()
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_CircuitBreakerWithinTenMilis".Localize(),
                                                IsHighlighted = true,
                                                IsRed = true
                                            },
                                        }
                                    },
                                    new BusinessGridElementModel
                                    {
                                        Icon = SvgImageProvider.OurBusinessBulb,
                                        Labels = new[]
                                        {
                                            new BusinessGridTextItem
                                            {
                                                // The last card has the same
                                                // caption-then-flagged-value order as the one above.
                                                Text = "OurBusiness_CircuitBreakerInventedMoreThan".Localize()
                                            },
                                            new BusinessGridTextItem
                                            {
                                                Text = "OurBusiness_CircuitBreakerYearsAgo".Localize(),
                                                IsHighlighted = true,
                                                IsRed = true
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            };
        }
    }
}
