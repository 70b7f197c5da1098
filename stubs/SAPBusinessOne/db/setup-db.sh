#!/bin/bash
# Stand-in for the SAP Business One company database server: starts MariaDB (Debian, bound to
# 127.0.0.1) if it is not running, and creates the company database named in
# SAPBusinessOne.settings.xml (schema.sql + demo.sql) with its user, when it does not exist yet.
# Run as root. Idempotent.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
settings=${SBO_SETTINGS:-$here/../SAPBusinessOne.settings.xml}
read -r db user pw < <(python3 - "$settings" <<'PY'
import sys, xml.etree.ElementTree as ET
c = ET.parse(sys.argv[1]).getroot().find('company')
print(c.get('database', 'SBODEMO'), c.get('user', 'sbo'), c.get('password', ''))
PY
)
if ! mariadb-admin ping >/dev/null 2>&1; then
  service mariadb start >/dev/null 2>&1 || /etc/init.d/mariadb start >/dev/null
  for i in $(seq 1 30); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi
# --new: the company database is made anew (CI: what an earlier run left, such as equal names of other keys, is not the tests')
if [ "${1:-}" = "--new" ]; then mariadb -e "DROP DATABASE IF EXISTS \`$db\`"; fi
created=
if ! mariadb -e "USE \`$db\`" >/dev/null 2>&1; then
  mariadb -e "CREATE DATABASE \`$db\`"
  for h in 127.0.0.1 localhost; do
    mariadb -e "CREATE USER IF NOT EXISTS '$user'@'$h' IDENTIFIED BY '$pw'; GRANT ALL ON \`$db\`.* TO '$user'@'$h';"
  done
  created=1
fi
# every time: brings a company database made by an older schema.sql up to date
mariadb "$db" < "$here/schema.sql"
if [ -n "$created" ]; then
  mariadb "$db" < "$here/demo.sql"
  echo "company database $db created"
fi
# a company without a holiday table gets one (the client gives every company one; planning counts its working days)
mariadb "$db" -e "INSERT IGNORE INTO OHLD (HldCode, WndFrm, WndTo) VALUES ('DEMO', '6', '7'); UPDATE OADM SET HldCode = 'DEMO' WHERE HldCode IS NULL"
# a company database made before OADM had the default warehouse gets one
mariadb "$db" -e "UPDATE OADM SET DfltWhs = (SELECT MIN(WhsCode) FROM OWHS) WHERE DfltWhs IS NULL"
# a company database made before OPLN had rows gets the price lists every company has
mariadb "$db" -e "INSERT IGNORE INTO OPLN (ListNum, ListName) VALUES (1, 'Base Price'), (2, 'Price List 2')"
# every company has a primary numbering series for its documents, the default of each object (ONNM)
mariadb "$db" -e "INSERT IGNORE INTO NNM1 (ObjectCode, Series, SeriesName, NextNumber, IsManual) SELECT o, 1, 'Primary', 1, 'N' FROM (SELECT '13' o UNION SELECT '17' UNION SELECT '18' UNION SELECT '20' UNION SELECT '21' UNION SELECT '22' UNION SELECT '23' UNION SELECT '60' UNION SELECT '67' UNION SELECT '112') s;
  INSERT IGNORE INTO ONNM (ObjectCode, DfltSeries) SELECT o, 1 FROM (SELECT '13' o UNION SELECT '17' UNION SELECT '18' UNION SELECT '20' UNION SELECT '21' UNION SELECT '22' UNION SELECT '23' UNION SELECT '60' UNION SELECT '67' UNION SELECT '112') s"
# a business partner made before OCRD had the currency trades in the company's local currency
mariadb "$db" -e "UPDATE OCRD SET Currency = (SELECT MainCurncy FROM OADM) WHERE Currency IS NULL"
