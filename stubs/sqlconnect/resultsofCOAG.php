<?php
// Stand-in for the game's results server: each posted score and duration is recorded as one line of
// the server's log. Serve it with: php -S localhost:80 -t stubs
error_log('result: score ' . ($_POST['score'] ?? '') . ', duration ' . ($_POST['duration'] ?? ''));
echo "Recorded\n";
