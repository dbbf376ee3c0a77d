/*
 * Holds process-wide static state for the bot: current and updated version numbers for the server
 * and database, a flag, and a MySQL-style script that sets up a schema version table.
 */
using System;
namespace Selroro.Bot.Core.Global
{
    public static class Cache
    {
        /// <summary>
        /// Each version property stays null until some caller assigns it.
        /// </summary>
        public static Version SVR_CURRENT { get; set; }
        public static Version DB_CURRENT { get; set; }
        public static Version SVR_UPDATED { get; set; }
        public static Version DB_UPDATED { get; set; }
        /// <summary>
        /// Being static, a value set anywhere is seen by all other code.
        /// </summary>
        public static bool NEW { get; set; } = false;

        /// <summary>
        /// Selects the selroro database and creates schemaversions with an auto-increment key,
        /// script name and applied timestamp; IF NOT EXISTS lets it run again when the table
        /// already exists.
        /// </summary>
        public const string SCRIPT_SV = "\"USE `selroro`;\r\n                                                                CREATE TABLE IF NOT EXISTS schemaversions (\r\n                                                                    schemaversionid INT(11) NOT NULL AUTO_INCREMENT,\r\n                                                                    scriptname VARCHAR(255) NOT NULL,\r\n                                                                    applied TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,\r\n                                                                    PRIMARY KEY (schemaversionid)\r\n                                                                )\r\n                                                                ENGINE = INNODB\r\n                                                                CHARACTER SET utf8\r\n                                                                COLLATE utf8_general_ci;\"";
    }
}
